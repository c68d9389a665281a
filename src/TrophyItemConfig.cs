using System.Collections.Generic;

/// <summary>
/// One trophy from config/trophies: tier i is reached by objectives[i] and pays rewards[i].
/// </summary>
public class TrophyItemConfig
{
	public string name;
	public List<Dictionary<string, object>> objectives;
	public List<RewardConfig> rewards;
}
