/*
 * Shows the spell's name once in Populate. After that, each frame once GameManager is ready, it
 * re-reads SpellManager for the remaining active time, the cooldown and whether the spell can be
 * cast. A successful cast redraws at once instead of waiting for the next Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// The button of one spell: a click casts it, and the label shows the time its effects still hold
/// or the cooldown left.
/// </summary>
public class SpellGridItem : MonoBehaviour
{
	[SerializeField] private Text nameLabel;
	[SerializeField] private Text timeLabel;
	[SerializeField] private Button castButton;

	public SpellConfig spellConfig { get; private set; }

	/// <summary>
	/// Shared by both time texts and refilled before each GetText call, so no dictionary is built
	/// per frame.
	/// </summary>
	private Dictionary<string, string> m_timeReplacements = new Dictionary<string, string>();

	private void Update()
	{
		if (spellConfig != null && GameManager.IsReady())
		{
			Refresh();
		}
	}

	public void Populate(SpellConfig spellConfig)
	{
		this.spellConfig = spellConfig;

		if (nameLabel != null)
		{
			nameLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("spell_name_" + spellConfig.name);
		}

		Refresh();
	}

	private void Refresh()
	{
		SpellManager spellManager = MonoBehaviourSingleton<SpellManager>.instance;

		if (timeLabel != null)
		{
			int activeTime = spellManager.GetActiveTimeRemaining(spellConfig.name);
			int cooldownTime = spellManager.GetCooldownTimeRemaining(spellConfig.name);
			// Active time takes precedence over cooldown: when both are above zero, the label
			// shows active time. The label reads ready only when both are 0 or less.
			if (activeTime > 0)
			{
				m_timeReplacements["time"] = TimeUtil.FormatTime(activeTime);
				timeLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("spell_active_time", m_timeReplacements);
			}
			else if (cooldownTime > 0)
			{
				m_timeReplacements["time"] = TimeUtil.FormatTime(cooldownTime);
				timeLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("spell_cooldown_time", m_timeReplacements);
			}
			else
			{
				timeLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("spell_ready");
			}
		}

		if (castButton != null)
		{
			castButton.interactable = spellManager.CanCastSpell(spellConfig.name);
		}
	}

	public void OnClick()
	{
		if (MonoBehaviourSingleton<SpellManager>.instance.CastSpell(spellConfig.name))
		{
			Refresh();
		}
	}
}
