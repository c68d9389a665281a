using System.Collections.Generic;

/// <summary>
/// levels[i] is the point cost of going from level i to i + 1, so levels.Count is the max level.
/// </summary>
public class EndorsementSkillConfig
{
	public string name;
	public List<int> levels;
	public List<Dictionary<string, object>> prereqs;
	public string effectType;
	public Dictionary<string, object> effectOptions;
}
