/*
 * Shows one endorsement skill row and lets the player raise it. Refresh reads the current level
 * from EndorsementManager and rebuilds the name with its level count, the prerequisite list, the
 * effect text and the skill-up button. OnSkillUpClick acts only on the canSkillUp value worked out
 * by the last Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EndorsementSkillGridItem : MonoBehaviour
{
	[SerializeField] private Text skillName;
	[SerializeField] private GameObject prereqContainer;
	[SerializeField] private Text skillPrereqs;
	[SerializeField] private Text skillDesc;
	[SerializeField] private Button skillUpButton;
	[SerializeField] private Text skillUpLabel;
	[SerializeField] private GameObject maxedCheckmark;

	public EndorsementSkillConfig config{ get; private set;}
	public bool canSkillUp {get; private set;}

	public void Populate(EndorsementSkillConfig config)
	{
		this.config = config;
		Refresh();
	}

	public void Refresh()
	{
		int level = EndorsementManager.instance.GetEndorsementSkillLevel(config.name);
		int levelCount = config.levels.Count;
		// config.levels holds one point cost per level, so the current level is also the index of
		// the next cost. With costs {1, 2, 3} and level 1, the name shows (1/3) and the next step
		// costs 2; level 3 counts as maxed.
		bool maxedOut = level >= levelCount;
		// A skill with no prereqs counts as having them met.
		bool prereqsMet = config.prereqs != null ? Alvedex.PrerequisiteHelper.CheckPrerequisites(config.prereqs) : true;

		if (skillName != null)
		{
			skillName.text = LocalizationManager.instance.GetText("endorsement_skill_" + config.name, null) + " (" + level + "/" + levelCount + ")";
		}
		if (prereqContainer != null && skillPrereqs != null)
		{
			if (!prereqsMet)
			{
				prereqContainer.SetActive(true);
				string prereqList = string.Empty;
				// When prerequisites are unmet, every one is listed on its own "- " line, not only
				// the failing ones.
				for (int i = 0; i < config.prereqs.Count; i++)
				{
					if (i != 0)
					{
						prereqList += "\n";
					}
					Dictionary<string, object> prereq = config.prereqs[i];
					prereqList += "- " + Alvedex.PrerequisiteHelper.LocalizePrerequisite(prereq);
				}
				skillPrereqs.text = prereqList;
			}
			else
			{
				prereqContainer.SetActive(false);
				skillPrereqs.text = string.Empty;
			}
		}
		if (skillDesc != null)
		{
			EndorsementEffect effect = EndorsementEffect.CreateEffect(config.effectType, config.effectOptions, string.Empty, level, levelCount);
			skillDesc.text = effect.GetLocalizedDescription();
		}
		// canSkillUp is only updated when all three controls are assigned.
		if (skillUpButton != null && skillUpLabel != null && maxedCheckmark != null)
		{
			if (maxedOut)
			{
				canSkillUp = false;
				skillUpButton.gameObject.SetActive(false);
				skillUpLabel.text = string.Empty;
				maxedCheckmark.SetActive(true);
			}
			else
			{
				int points = config.levels[level];
				int pointsAvailable = EndorsementManager.instance.GetAvailablePoints();
				string localizationKey = points == 1 ? "endorsement_points_singular" : "endorsement_points_plural";
				Dictionary<string, string> substitutions = new Dictionary<string, string>();
				substitutions.Add("points", points.ToString());

				// Both checks must pass; an affordable but locked skill keeps its button visible
				// but not interactable.
				canSkillUp = (prereqsMet && pointsAvailable >= points);
				skillUpButton.gameObject.SetActive(true);
				skillUpButton.interactable = canSkillUp;
				skillUpLabel.text = LocalizationManager.instance.GetText(localizationKey, substitutions);
				maxedCheckmark.SetActive(false);
			}
		}
	}

	public void OnSkillUpClick()
	{
		if (canSkillUp)
		{
			EndorsementManager.instance.SkillUpEndorsementSkill(config);
		}
	}
}
