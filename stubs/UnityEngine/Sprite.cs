// Stand-in for Unity's Sprite (headless): a blank image asset known by name.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect { get; internal set; } = new Rect(0f, 0f, 100f, 100f);
	}
}
