using System.Collections.Generic;
using Alvedex;

/// <summary>
/// config/investments. Cost coefficients (one per owned-count tier) are read from
/// investmentCostCoefficientsFileName, split into files of investmentCostCoefficientsPerFile when
/// investmentCostCoefficientsMax needs more than one; later tiers are computed.
/// </summary>
public class InvestmentsConfig
{
	public List<InvestmentItemConfig> investments;
	public float investmentCostMultiplier;
	public int maxInvestmentAmount;
	public string investmentCostCoefficientsFileName;
	public int investmentCostCoefficientsMax;
	public int investmentCostCoefficientsPerFile;
	/// <summary>
	/// Investment bonus per Prestige, fixed point over the game stat denominator.
	/// </summary>
	public BigInteger baseInvestmentBonusFromPrestigePercent;
}
