/// <summary>
/// Candidate level from which the icon and background sprites apply.
/// </summary>
public class CandidateMilestoneConfig
{
	public int level;
	public string icon;
	public string background;
}
