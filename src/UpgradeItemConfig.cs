using System.Collections.Generic;
using Alvedex;

/// <summary>
/// One upgrade of config/upgrades: its cost per resource type, prerequisites and effect.
/// </summary>
public class UpgradeItemConfig
{
	public string name;
	public Dictionary<string, BigInteger> cost;
	public List<Dictionary<string, object>> prereqs;
	public string effectType;
	public Dictionary<string, object> effectOptions;
}
