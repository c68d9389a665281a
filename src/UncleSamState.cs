/// <summary>
/// Poses of the mascot shown by UncleSamPanel.
/// </summary>
public enum UncleSamState
{
	Neutral_Idle,
	Aggressive_Idle,
	CTA_Idle,
	Neutral_Hatsoff
}
