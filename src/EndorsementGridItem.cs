/*
 * Shows one endorsement with its amount and a collapsible list of skill rows. Populate fills the
 * fixed texts once, then the amount, then opens or closes the skill list as it was last left for
 * that endorsement name. While the game is ready, Update calls Refresh about once a second to
 * redraw the amount and every skill row. The rows are rebuilt from config.skills whenever the list
 * opens and destroyed when it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Alvedex;

public class EndorsementGridItem : MonoBehaviour
{
	private const float REFRESH_INTERVAL = 1f;

	[SerializeField] private Image endorsementIcon;
	[SerializeField] private Text endorsementName;
	[SerializeField] private Text endorsementDesc;
	[SerializeField] private Text endorsementAmount;
	[SerializeField] private EndorsementShowHideButtonNotificationDot skillsButtonRedDot;
	[SerializeField] private Button skillsButton;
	[SerializeField] private Text skillsLabel;
	[SerializeField] private GameObject skillsContainer;
	[SerializeField] private GameObject skillsGridItemPrefab;

	/// <summary>
	/// Static, so the open or closed state for each endorsement name is shared by all items and
	/// outlives any one of them.
	/// </summary>
	private static Dictionary<string, bool> m_endorsementToggle = new Dictionary<string, bool>();

	private float m_refreshTimer;

	public EndorsementItemConfig config {get; private set;}

	private void Update()
	{
		if (GameManager.IsReady())
		{
			// Refresh resets this timer, so a call from outside also postpones the next timed
			// refresh.
			m_refreshTimer += Time.deltaTime;
			if (m_refreshTimer >= REFRESH_INTERVAL)
			{
				Refresh();
			}
		}
	}

	public void Populate(EndorsementItemConfig config)
	{
		this.config = config;
		PopulateInfoContainer();
		RefreshInfoContainer();
		// Must come after config is set, since ToggleSkillsContainer records the state under
		// config.name.
		ToggleSkillsContainer(GetEndorsementToggle(config.name));
	}

	public void Refresh()
	{
		RefreshInfoContainer();
		RefreshSkillsContainer();
		m_refreshTimer = 0;
	}

	private void PopulateInfoContainer()
	{
		if (endorsementIcon != null)
		{
			endorsementIcon.sprite = SpriteManager.instance.GetEndorsementIcon(config.name);
		}
		if (endorsementName != null)
		{
			endorsementName.text = LocalizationManager.instance.GetText("endorsement_name_" + config.name, null).ToUpper();
		}
		if (endorsementDesc != null)
		{
			endorsementDesc.text = LocalizationManager.instance.GetText("endorsement_desc_" + config.name, null);
		}

		if (skillsButtonRedDot != null)
		{
			skillsButtonRedDot.config = config;
		}
	}

	private void RefreshInfoContainer()
	{
		if (endorsementAmount != null)
		{
			int amount = EndorsementManager.instance.GetEndorsementAmount(config);
			// Only an amount of exactly 1 uses the singular text; 0 and larger amounts use the
			// plural.
			string localizationKey = amount == 1 ? "endorsement_amount_singular" : "endorsement_amount_plural";
			Dictionary<string, string> substitutions = new Dictionary<string, string>();
			substitutions.Add("amount", amount.ToString());
			endorsementAmount.text = LocalizationManager.instance.GetText(localizationKey, substitutions);
		}
	}

	private void PopulateSkillsContainer()
	{
		if (skillsGridItemPrefab != null && skillsContainer != null)
		{
			GameObjectUtil.DestroyChildren(skillsContainer);

			foreach (EndorsementSkillConfig skillConfig in config.skills)
			{
				GameObject gridItem = UIUtil.AddChild(skillsContainer, skillsGridItemPrefab, false);
				EndorsementSkillGridItem skillGridItem = gridItem.GetComponent<EndorsementSkillGridItem>();
				if (skillGridItem != null)
				{
					skillGridItem.Populate(skillConfig);
				}
			}
		}
	}

	private void DestroySkillsContainer()
	{
		if (skillsContainer != null)
		{
			GameObjectUtil.DestroyChildren(skillsContainer);
		}
	}

	private void RefreshSkillsContainer()
	{
		if (skillsContainer != null)
		{
			EndorsementSkillGridItem[] skillGridItems = skillsContainer.GetComponentsInChildren<EndorsementSkillGridItem>();
			foreach (EndorsementSkillGridItem skillGridItem in skillGridItems)
			{
				skillGridItem.Refresh();
			}
		}
	}

	public void ToggleSkillsContainer(bool enabled)
	{
		if (skillsLabel != null)
		{
			skillsLabel.text = enabled ? LocalizationManager.instance.GetText("Hide", null) : LocalizationManager.instance.GetText("Show", null);
		}

		if (skillsContainer != null)
		{
			skillsContainer.SetActive(enabled);

			// Opening rebuilds every skill row from config.skills and closing destroys them, so a
			// closed list holds no rows for Refresh to update.
			if (enabled)
			{
				PopulateSkillsContainer();
			}
			else
			{
				DestroySkillsContainer();
			}
		}

		SetEndorsementToggle(config.name, enabled);
	}

	public void OnSkillsButtonClick()
	{
		if (skillsContainer != null)
		{
			// Flips whatever the container shows now, and ToggleSkillsContainer then stores the
			// new state.
			ToggleSkillsContainer(!skillsContainer.activeInHierarchy);
		}
	}

	private static bool GetEndorsementToggle(string endorsementName)
	{
		// An endorsement never toggled before starts with its skill list open.
		bool enabled = true;
		if (m_endorsementToggle.ContainsKey(endorsementName))
		{
			enabled = m_endorsementToggle[endorsementName];
		}
		return enabled;
	}

	private static void SetEndorsementToggle(string endorsementName, bool enabled)
	{
		m_endorsementToggle[endorsementName] = enabled;
	}
}
