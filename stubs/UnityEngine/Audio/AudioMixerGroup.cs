// Stand-in for Unity's AudioMixerGroup (headless).
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
