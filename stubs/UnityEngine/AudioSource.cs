// Stand-in for Unity's AudioSource (headless): holds its clip and settings; Play sets isPlaying (no sound) until a non-looping clip has ended.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool m_started;
		private float m_playTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		// audio runs on unscaled time; a blank clip lasts 0 seconds, so it plays through the frame it started in
		public bool isPlaying
		{
			get { return m_started && (loop || Time.realtimeSinceStartup <= m_playTime); }
		}

		public void Play()
		{
			m_started = clip != null && enabled;
			m_playTime = Time.realtimeSinceStartup;
		}
	}
}
