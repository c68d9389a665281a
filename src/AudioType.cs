/// <summary>
/// Mixer group a configured clip plays through (music or effects).
/// </summary>
public enum AudioType
{
	BGM,
	SFX
}
