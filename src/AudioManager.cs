/*
 * Loads the audio config into lookup tables of named clips, plays them on pooled AudioSources,
 * mutes music and effects through mixer parameters, and crossfades four scene music sources.
 * Initialize has to be run as a coroutine first, because clip lookups return null and warn until
 * it sets the initialized flag. Play takes a source from the free queue, or adds a new one, and
 * Update returns finished sources to that queue. The music methods never start or stop their
 * sources; they only tween each source's volume toward 0 or 1 over one second with LeanTween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using System.Linq;

/// <summary>
/// Audio manager.
/// Loads and plays AudioClips defined in the AudioConfig file.
/// </summary>
public class AudioManager : MonoBehaviourSingleton<AudioManager>
{
	/// <summary>
	/// These values go to the mixer's exposed volume parameters; -80 is the bottom of Unity's mixer
	/// attenuation range and is heard as silence, and 0 leaves the group at its set level.
	/// </summary>
	const float VOLUME_MUTE   = -80f; //'catch all' in unity for off amplitude/etc.
	const float VOLUME_UNMUTE =   0f;
	[SerializeField]
	AudioMixer                               m_mixer               = null;
	[SerializeField]
	AudioMixerGroup                          m_bgmGroup            = null;
	[SerializeField]
	AudioMixerGroup                          m_sfxGroup            = null;
	AudioSource								m_musicSource;
	[SerializeField]
	float                                    m_yieldPeriod         = 0.03f;
	[SerializeField]
	List<AudioClip>                          m_audioClips          = new List<AudioClip>();
	[SerializeField]
	AudioSource idleMusicSource1;

	[SerializeField]
	AudioSource idleMusicSource2;

	[SerializeField]
	AudioSource conservativeMusicSource;

	[SerializeField]
	AudioSource liberalMusicSource;

	/// <summary>
	/// Config entries keyed by config name; the next dictionary maps the same config names to their
	/// resolved clips.
	/// </summary>
	Dictionary<string, AudioClipConfig>      m_audioClipConfigsByName = new Dictionary<string, AudioClipConfig>();
	Dictionary<string, AudioClip>            m_audioClipsByName       = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Inspector clips keyed by asset name; this is only used while Initialize resolves config
	/// entries.
	/// </summary>
	Dictionary<string, AudioClip>            m_audioClipResourceByName = new Dictionary<string, AudioClip>();
	/// <summary>
	/// GetSource and ReleaseSource move each pooled source between this active list and the free
	/// queue, so a source is in one of them at a time.
	/// </summary>
	List<AudioSource>                        m_activeSources          = new List<AudioSource>();
	Queue<AudioSource>                       m_freeSources            = new Queue<AudioSource>();

	#region Public

	/// <summary>
	/// Gets a value indicating whether this <see cref="AudioManager"/> is initialized.
	/// </summary>
	/// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
	public bool initialized { get; private set; }

	/// <summary>
	/// Initializes and loads the audio clips.
	/// </summary>
	public IEnumerator Initialize()
	{
		AudioConfig config = ConfigManager.instance.GetConfig<AudioConfig>("config", "audio"); 
		if (config != null)
		{
			// Clearing these lets Initialize run again. Within one run, a config name that appears
			// twice makes Add throw.
			m_audioClipConfigsByName.Clear();
			m_audioClipsByName.Clear();
			m_audioClipResourceByName.Clear();
				
			float lastYieldTime = Time.realtimeSinceStartup;
			
			foreach (AudioClip audioClip in m_audioClips)
			{
				// If two clips share a name, the later one replaces the earlier.
				m_audioClipResourceByName[audioClip.name] = audioClip;
				float currentTime = Time.realtimeSinceStartup;
				// Example: with a period of 0.03, once 35 ms have passed since the last yield, the
				// loop yields one frame and restarts the clock from the current time.
				if (currentTime - lastYieldTime > m_yieldPeriod)
				{
					lastYieldTime = currentTime;
					yield return null;
				}
			}

			if (config.clips != null)
			{
				foreach (AudioClipConfig clipConfig in config.clips)
				{
					m_audioClipConfigsByName.Add(clipConfig.name, clipConfig);

					// Look up the clip resource.
					AudioClip clip = null;
					// A missing clip leaves clip null. The config entry is still registered, so
					// Play later finds the config but no clip and plays nothing, without a
					// warning.
					m_audioClipResourceByName.TryGetValue(clipConfig.clip, out clip);
					
					// Print warning when a clip resource is not found.
					if (clip == null)
					{
						Debug.LogWarning("Unable to load audio clip resource \"" + clipConfig.clip + "\".");
					}
					else{
						m_audioClipsByName.Add(clipConfig.name, clip);
					}
					
					float currentTime = Time.realtimeSinceStartup;
					if (currentTime - lastYieldTime > m_yieldPeriod)
					{
						lastYieldTime = currentTime;
						yield return null;
					}
				}
			}

		}
		else
		{
			Debug.LogError("unable to load audio config.");
		}

		
		if (m_mixer == null)
		{
			Debug.LogError("Audio mixer is null.");
		}

		if (m_bgmGroup == null)
		{
			Debug.LogError("Music audio mixer group is null.");
		}

		if (m_sfxGroup == null)
		{
			Debug.LogError("Effects audio mixer group is null.");
		}
		
		// initialize mute values based on this user's current game settings, when starting
		MuteBGM(UserGameSettingsManager.instance.muteBGM);
		MuteSFX(UserGameSettingsManager.instance.muteSFX);

		// The flag is set only after both mute states are applied.
		initialized = true;

		yield return null;
	}

	#endregion

	#region Private
	
	private AudioClipConfig GetAudioClipConfig(string clipName)
	{
		AudioClipConfig result = null;
		
		if (initialized == true)
		{
			m_audioClipConfigsByName.TryGetValue(clipName, out result);
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is not initialized yet.");
		}
		
		return result;
	}
	
	
	private AudioClip GetAudioClip(string clipName)
	{
		AudioClip result = null;
		
		if (initialized == true)
		{
			m_audioClipsByName.TryGetValue(clipName, out result);
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is not initialized yet.");
		}
		
		return result;
	}
	
	
	/// <summary>
	/// Update this instance.
	/// Release stopped audio sources.
	/// </summary>
	void Update()
	{
		if (initialized == true)
		{
			// Finished sources are gathered first because ReleaseSource removes them from
			// m_activeSources, and changing that list while enumerating it would throw.
			List<AudioSource> sourcesPlayComplete = new List<AudioSource>();
	
			// Identify complete clips.
			foreach (AudioSource source in m_activeSources)
			{
				if (source.isPlaying == false)
				{
					sourcesPlayComplete.Add(source);
				}
			}
			
			// Release complete clips.
			foreach (AudioSource source in sourcesPlayComplete)
			{
				ReleaseSource(source);
			}
		}
	}
	

	/// <summary>
	/// Gets an available AudioSource.
	/// </summary>
	/// <returns>An available AudioSource.</returns>
	AudioSource GetSource()
	{
		AudioSource result = null;
		
		// Use a free source, if available; create a new one otherwise.
		if (m_freeSources.Count > 0)
		{
			result = m_freeSources.Dequeue();
		}
		else
		{
			// New sources are added to this GameObject, so the pool grows to the largest number of
			// clips ever playing at once and never shrinks.
			result = gameObject.AddComponent<AudioSource>();
		}
		
		result.enabled = true;
		m_activeSources.Add(result);
		return result;
	}


	/// <summary>
	/// Releases the AudioSource for re-use by another audio playback
	/// instance.
	/// </summary>
	/// <param name="source">Source.</param>
	void ReleaseSource(AudioSource source)
	{
		if (m_activeSources.Contains(source))
		{
			m_activeSources.Remove(source);
		}
		 
		// Free sources stay disabled; GetSource enables them again.
		source.enabled = false;

		m_freeSources.Enqueue(source);
	}


	#endregion
	
	
	#region Audio Group Getters
	
	/// <summary>
	/// Only BGM and SFX have groups. Any other type returns null, and a null output group sends the
	/// source straight to the listener without the mixer.
	/// </summary>
	private AudioMixerGroup GetAudioMixerGroup(AudioType type)
	{
		if (type == AudioType.BGM)
		{
			return m_bgmGroup;
		}
		
		if (type == AudioType.SFX)
		{
			return m_sfxGroup;
		}
		
		Debug.LogWarning(type + " is not a supported audio mixer group.");
		
		return null;
	}

	#endregion

	#region Public Interface


	public void Play(string clipName, bool loop = false)
	{
		AudioClipConfig config = GetAudioClipConfig(clipName);
		if (config != null)
		{
			AudioClip clip = GetAudioClip(clipName);
			if (clip != null)
			{
				AudioSource source = GetSource();
				source.outputAudioMixerGroup = GetAudioMixerGroup(config.type);
				source.clip = clip;
				source.volume = config.volume;
				// A looping source keeps isPlaying true, so Update never returns it to the pool.
				source.loop  = loop;
				source.Play();
			}
		}
		else
		{
			Debug.LogWarning(clipName + " is not a registered audio clip.");
		}

	}

	public void MuteBGM(bool mute)
	{

		float vol = mute ? VOLUME_MUTE : VOLUME_UNMUTE;
		
		m_mixer.SetFloat("MusicVolume", vol);
	}

	public void MuteSFX( bool mute )
	{
		
		float vol = mute ? VOLUME_MUTE : VOLUME_UNMUTE;
		
		m_mixer.SetFloat("EffectsVolume", vol);
	}

	/// <summary>
	/// Target volume 1 for the chosen track and 0 for the others, so a switch crossfades over one
	/// second.
	/// </summary>
	void PlayConservativeMusic() {
		FadeConservativeMusic(1f);
		FadeLiberalMusic(0f);
		FadeAllIdle(0f);
	}

	void PlayLiberalMusic() {
		FadeConservativeMusic(0f);
		FadeLiberalMusic(1f);
		FadeAllIdle(0f);
	}

	
	
	public void PlayIdleMusic() {
		FadeConservativeMusic(0f);
		FadeLiberalMusic(0f);

		// The integer overload excludes its upper bound, so this is 0 or 1, each equally likely.
		int iToPlay = UnityEngine.Random.Range(0, 2);
		if (iToPlay == 0) {
			FadeIdleMusic1(1f);
			FadeIdleMusic2(0f);
		}
		else {
			FadeIdleMusic1(0f);
			FadeIdleMusic2(1f);
		}
	}

	public void PlayTapMusic() {
		string alignment = MonoBehaviourSingleton<CandidateManager>.instance.GetAlignment ();

		// Alignment strings are matched exactly; anything other than these two, including case
		// variants, falls to idle music.
		switch (alignment) {
			case "conservative":    
				AudioManager.instance.PlayConservativeMusic ();
			break;
			case "liberal":
			  	AudioManager.instance.PlayLiberalMusic();
			break;

			default:     //neutral and undefined cases
				AudioManager.instance.PlayIdleMusic ();
			break;
		}
	}

	void FadeAllIdle(float volume) {
		FadeIdleMusic1 (volume);
		FadeIdleMusic2 (volume);
	}

	void FadeConservativeMusic(float volume) {
		if (conservativeMusicSource != null) {
			// Any running tween on this object is cancelled first, so the new fade starts from the
			// current volume and is not overridden by an earlier fade.
			LeanTween.cancel(conservativeMusicSource.gameObject);
			LeanTween.value(conservativeMusicSource.gameObject, (float val)=>{conservativeMusicSource.volume = val;}, conservativeMusicSource.volume, volume, 1);
		}
	}
	
	void FadeLiberalMusic(float volume) {
		if (liberalMusicSource != null) {
			LeanTween.cancel(liberalMusicSource.gameObject);
			LeanTween.value(liberalMusicSource.gameObject, (float val)=>{liberalMusicSource.volume = val;}, liberalMusicSource.volume, volume, 1);
		}
	}
	
	void FadeIdleMusic1(float volume) {
		if (idleMusicSource1 != null) {
			LeanTween.cancel(idleMusicSource1.gameObject);
			LeanTween.value(idleMusicSource1.gameObject, (float val)=>{idleMusicSource1.volume = val;}, idleMusicSource1.volume, volume, 1);
		}
	}
	
	void FadeIdleMusic2(float volume) {
		if (idleMusicSource2 != null) {
			LeanTween.cancel(idleMusicSource2.gameObject);
			LeanTween.value(idleMusicSource2.gameObject, (float val)=>{idleMusicSource2.volume = val;}, idleMusicSource2.volume, volume, 1);
		}
	}

	#endregion

}
