using System.Collections.Generic;
using Alvedex;

/// <summary>
/// One investment: cost of the first unit, Points paid per unit each cycle of time seconds, and
/// ranks ordered by requiredAmount.
/// </summary>
public class InvestmentItemConfig
{
	public string name;
	public string alignment;
	public BigInteger cost;
	public BigInteger bonus;
	public float time;
	public List<InvestmentRankConfig> ranks;
	public List<Dictionary<string, object>> prereqs;
}
