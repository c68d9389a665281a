// Stand-in for Unity's AudioSource (headless): holds its clip and settings; Play sets isPlaying (no sound) until a non-looping clip's length has passed.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool m_started;
		private float m_endTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		// audio runs on unscaled time; a clip of length 0 plays through the frame it started in
		public bool isPlaying
		{
			get { return m_started && (loop || Time.unscaledTime <= m_endTime); }
		}

		public void Play()
		{
			m_started = clip != null && enabled;
			m_endTime = Time.unscaledTime + (clip != null ? clip.length : 0f);
		}
	}
}
