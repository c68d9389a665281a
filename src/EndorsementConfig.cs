using System.Collections.Generic;
using Alvedex;

/// <summary>
/// config/endorsements: the endorsement item files and how prestige converts to points.
/// pointsGrowth is a fixed-point ratio over the default game stat denominator.
/// </summary>
public class EndorsementConfig
{
	public List<string> endorsements;
	public BigInteger pointsBase;
	public BigInteger pointsGrowth;
	public int pointsMax;
}
