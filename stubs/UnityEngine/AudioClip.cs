// Stand-in for Unity's AudioClip (headless): a silent clip known by name.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length
		{
			get { return 1f; }
		}
	}
}
