/// <summary>
/// Saved progress of one trophy: the tier reached and the tier whose rewards were collected.
/// </summary>
public class TrophyModel
{
	public int currTier;
	public int claimedTier;
}
