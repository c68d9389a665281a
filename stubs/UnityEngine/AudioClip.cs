// Stand-in for Unity's AudioClip (headless): a silent clip known by name; blank clips last 0 seconds.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}
}
