// Stand-in for Unity's AudioClip (headless): a silent clip known by name.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
