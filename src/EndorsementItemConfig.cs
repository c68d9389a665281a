using System.Collections.Generic;

/// <summary>
/// config/endorsements/&lt;name&gt;: one endorsement of an alignment and its skills.
/// </summary>
public class EndorsementItemConfig
{
	public string name;
	public string alignment;
	public List<EndorsementSkillConfig> skills;

	public EndorsementSkillConfig GetSkillConfig(string skillName)
	{
		if (skills != null)
		{
			foreach (EndorsementSkillConfig skillConfig in skills)
			{
				if (skillConfig.name == skillName)
				{
					return skillConfig;
				}
			}
		}

		return null;
	}
}
