using Alvedex;

/// <summary>
/// The selected candidate; a blank model (no alignment) means none is selected.
/// </summary>
public class CandidateModel
{
	public string alignment;
	public string gender;
	public int level;
	public BigInteger progress;
}
