/// <summary>
/// A rank reached at requiredAmount owned: timePercent changes the interval (-50 halves it);
/// bonusPercent is the total payout bonus while this is the current rank.
/// </summary>
public class InvestmentRankConfig
{
	public int requiredAmount;
	public float timePercent;
	public float bonusPercent;
}
