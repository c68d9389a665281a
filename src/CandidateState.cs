/// <summary>
/// Campaign states kept by CandidateManager.
/// </summary>
public enum CandidateState
{
	ElectionNotStarted,
	Active,
	Elected,
	GettingReady
}
