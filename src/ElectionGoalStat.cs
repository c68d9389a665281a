using Alvedex;

/// <summary>
/// Points needed to win the current election: the game config's electionGoalBase, times
/// electionGoalGrowth / denominator for each candidate level.
/// </summary>
public class ElectionGoalStat : GameplayStat
{
	public ElectionGoalStat(string statName) : base(statName, new BigInteger(0))
	{
	}

	protected override void ApplyBase()
	{
		BigInteger goal = new BigInteger(0);
		GameConfig config = GameManager.GetConfig();
		if (config != null)
		{
			BigInteger denominator = GetDenominator();
			int level = CandidateManager.instance.GetCandidateLevel();
			goal = config.electionGoalBase;
			for (int i = 0; i < level; i++)
			{
				goal = goal * config.electionGoalGrowth / denominator;
			}
		}

		m_statValue = m_statBase + goal;
	}
}
