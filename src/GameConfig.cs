using Alvedex;

/// <summary>
/// config/game. Stat fractions are fixed point over defaultGameStatDenominator (100 = 1.0).
/// electionGoalBase is the Points goal of the first election; each level multiplies it by
/// electionGoalGrowth / defaultGameStatDenominator.
/// </summary>
public class GameConfig
{
	public BigInteger defaultGameStatDenominator;
	public BigInteger baseClickBonus;
	public int offlineDialogCooldown;
	public BigInteger prestigeRedDotMinimum;
	public BigInteger prestigeRedDotMultiplier;
	public BigInteger prestigeGainRate;
	public BigInteger electionGoalBase;
	public BigInteger electionGoalGrowth;
}
