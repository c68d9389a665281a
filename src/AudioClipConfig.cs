/// <summary>
/// One playable sound: name is the key AudioManager.Play takes, clip the AudioClip asset name.
/// </summary>
public class AudioClipConfig
{
	public string name;
	public string clip;
	public AudioType type;
	public float volume = 1f;
}
