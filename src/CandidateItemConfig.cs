/// <summary>
/// One candidate choice; alignment and gender are copied to the CandidateModel when picked.
/// </summary>
public class CandidateItemConfig
{
	public string name;
	public string alignment;
	public string gender;
}
