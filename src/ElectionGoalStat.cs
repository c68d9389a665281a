using Alvedex;

/// <summary>
/// Points needed to win the current election: the game config's electionGoalBase, times
/// electionGoalGrowth / denominator for each candidate level.
/// </summary>
public class ElectionGoalStat : GameplayStat
{
	private int m_goalLevel = -1;
	private BigInteger m_goal;

	public ElectionGoalStat(string statName) : base(statName, new BigInteger(0))
	{
	}

	protected override void ApplyBase()
	{
		int level = CandidateManager.instance.GetCandidateLevel();
		if (level != m_goalLevel)
		{
			m_goal = new BigInteger(0);
			GameConfig config = GameManager.GetConfig();
			if (config != null)
			{
				BigInteger denominator = GetDenominator();
				m_goal = config.electionGoalBase;
				for (int i = 0; i < level; i++)
				{
					m_goal = m_goal * config.electionGoalGrowth / denominator;
				}
			}
			m_goalLevel = level;
		}

		m_statValue = m_statBase + m_goal;
	}
}
