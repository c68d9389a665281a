// Stand-in for Unity's Sprite (headless): a blank image asset known by name.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
