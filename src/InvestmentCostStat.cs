using Alvedex;

/// <summary>
/// Cost of one unit of an investment before tier scaling; the unit bought at owned count t costs
/// statValue * InvestmentManager.GetCostCoefficient(t). Keeps the most the player can afford,
/// extended as Points grow, until ClearMaxStat (after a purchase).
/// </summary>
public class InvestmentCostStat : GameplayStat
{
	private InvestmentItemConfig m_config;

	// The affordable count found so far, the cost of that many, and what it was found for.
	private int m_maxAmount;
	private BigInteger m_maxCost;
	private BigInteger m_maxPoints;
	private BigInteger m_maxStatValue;
	private int m_maxOwned;

	public InvestmentCostStat(InvestmentItemConfig config, string statName, BigInteger baseCost) : base(statName, baseCost)
	{
		m_config = config;
		ClearMaxStat();
	}

	public BigInteger GetPurchaseCost(int amount)
	{
		BigInteger cost = new BigInteger(0);
		int owned = InvestmentManager.instance.GetInvestmentAmount(m_config.name);
		for (int i = 0; i < amount; i++)
		{
			cost += GetUnitCost(owned + i);
		}
		return cost;
	}

	public int GetMaxPurchasableAmount()
	{
		BigInteger points = ResourceManager.instance.GetResource("Points");
		BigInteger unitCost = statValue;
		int owned = InvestmentManager.instance.GetInvestmentAmount(m_config.name);
		// Fewer Points, another unit cost or another owned count makes the old count wrong, so it
		// is found again.
		if (m_maxPoints == null || points < m_maxPoints || unitCost != m_maxStatValue || owned != m_maxOwned)
		{
			ClearMaxStat();
			m_maxStatValue = unitCost;
			m_maxOwned = owned;
		}
		m_maxPoints = points;

		int limit = InvestmentManager.instance.maxInvestmentAmount - owned;
		while (m_maxAmount < limit)
		{
			BigInteger nextCost = m_maxCost + GetUnitCost(owned + m_maxAmount);
			if (nextCost > points)
			{
				break;
			}
			m_maxCost = nextCost;
			m_maxAmount++;
		}

		return m_maxAmount;
	}

	public void ClearMaxStat()
	{
		m_maxAmount = 0;
		m_maxCost = new BigInteger(0);
		m_maxPoints = null;
		m_maxStatValue = null;
	}

	private BigInteger GetUnitCost(int tier)
	{
		return statValue * InvestmentManager.instance.GetCostCoefficient(tier);
	}
}
