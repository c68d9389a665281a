// Stand-in for Unity's AudioSource (headless): holds its clip and settings; Play sets isPlaying (no sound).
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null && enabled;
		}
	}
}
