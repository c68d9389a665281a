using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Alvedex;

// Effect types for data (effectType = class name; effectOptions keys). count scales every amount
// (item count, endorsement level). Fixed-point stat values use the game stat denominator (100).
// Stat target, for the stat effect: "stat" = a stat name (click_bonus, staffers,
// staffer_bonus, election_funds, election_goal, investment_bonus_from_prestige_percent), or
// "investment" = an investment name or "all" with "investmentStat" = "bonus" | "cost", or
// "spell" = a spell name with "spellStat" = "duration" | "cooldown".
// - GameplayStatMultiplierEffect: target + "percent" (100 doubles the stat, -10 takes a tenth off).
// - InvestmentTimeEffect: "investment" (name or "all") + "percent" (interval change, -50 = twice
//   as fast).
// - StafferEffect: "amount" (staffers hired; staffers pay click_bonus per second each).
// - InvestmentDisplayPerSecondEffect, MultiplyAdInvestmentBonusEffect (ad bonus x3 instead of x2),
//   CandidateAutoElectEffect (elect at 100% up to the best level reached): no options.
// Description: localization key "effect_<effectType>" with the placeholders each type fills.

/// <summary>
/// An effect built from an effect type name and options. CreateEffect only builds it; Apply and
/// Remove change the game (EffectManager applies and tracks them).
/// </summary>
public class BaseEffect
{
	public string effectType { get; private set; }
	public Dictionary<string, object> effectOptions { get; private set; }
	public string effectId { get; private set; }
	public int count { get; private set; }

	public static BaseEffect CreateEffect(string effectType, Dictionary<string, object> effectOptions, string effectId, int count)
	{
		BaseEffect effect = null;
		Type type = string.IsNullOrEmpty(effectType) ? null : typeof(BaseEffect).Assembly.GetType(effectType);
		if (type != null && typeof(BaseEffect).IsAssignableFrom(type))
		{
			effect = (BaseEffect)Activator.CreateInstance(type);
		}
		else
		{
			Debug.LogError("Unknown effect type " + effectType + ".");
			effect = new BaseEffect();
		}

		effect.effectType = effectType;
		effect.effectOptions = (effectOptions != null) ? effectOptions : new Dictionary<string, object>();
		effect.effectId = effectId;
		effect.count = count;
		return effect;
	}

	public virtual void Apply()
	{
	}

	public virtual void Remove()
	{
	}

	public string GetLocalizedDescription()
	{
		return LocalizationManager.instance.GetText("effect_" + effectType, GetDescriptionReplacements());
	}

	protected virtual Dictionary<string, string> GetDescriptionReplacements()
	{
		return null;
	}

	/// <summary>
	/// The count amounts are scaled by; below 1 (a description-only effect) it counts as 1.
	/// </summary>
	protected int GetScale()
	{
		return Math.Max(count, 1);
	}

	protected object GetOption(string key)
	{
		return DictParserUtil.Get(effectOptions, key);
	}

	protected string GetOptionString(string key)
	{
		return DictParserUtil.GetString(effectOptions, key);
	}

	protected float GetOptionFloat(string key)
	{
		object value = GetOption(key);
		return (value == null) ? 0.0f : Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}

	protected BigInteger GetOptionBigInteger(string key)
	{
		return new BigInteger(GetOptionString(key));
	}

	/// <summary>
	/// Investment names named by the "investment" option; "all" names every investment.
	/// </summary>
	protected List<string> GetInvestmentNames()
	{
		string investment = GetOptionString("investment");
		if (investment == "all")
		{
			return InvestmentManager.instance.GetAllInvestmentNames();
		}
		return new List<string>() { investment };
	}

	/// <summary>
	/// Gameplay stats named by the "stat", "investment"/"investmentStat" or "spell"/"spellStat"
	/// options.
	/// </summary>
	protected List<string> GetTargetStatNames()
	{
		List<string> statNames = new List<string>();
		if (GetOption("investment") != null)
		{
			bool cost = GetOptionString("investmentStat") == "cost";
			foreach (string investmentName in GetInvestmentNames())
			{
				statNames.Add(cost ? StatUtil.GetInvestmentCostStatName(investmentName) : StatUtil.GetInvestmentBonusStatName(investmentName));
			}
		}
		else if (GetOption("spell") != null)
		{
			string spellName = GetOptionString("spell");
			statNames.Add(GetOptionString("spellStat") == "cooldown" ? StatUtil.GetSpellCooldownStatName(spellName) : StatUtil.GetSpellDurationStatName(spellName));
		}
		else
		{
			statNames.Add(GetOptionString("stat"));
		}
		return statNames;
	}

	/// <summary>
	/// Localized name of the investment option ("all" reads investment_all_name).
	/// </summary>
	protected string GetLocalizedInvestmentName()
	{
		string investment = GetOptionString("investment");
		return InvestmentManager.instance.GetLocalizedName(investment == "all" ? "investment_all" : investment);
	}

	/// <summary>
	/// Localized name of the stat target: stat_name_&lt;stat&gt;, or stat_name_investment_&lt;investmentStat&gt;
	/// {investment} / stat_name_spell_&lt;spellStat&gt; {spell}.
	/// </summary>
	protected string GetLocalizedTargetName()
	{
		Dictionary<string, string> replacements = new Dictionary<string, string>();
		string key = "stat_name_" + GetOptionString("stat");
		if (GetOption("investment") != null)
		{
			key = "stat_name_investment_" + (GetOptionString("investmentStat") == "cost" ? "cost" : "bonus");
			replacements.Add("investment", GetLocalizedInvestmentName());
		}
		else if (GetOption("spell") != null)
		{
			key = "stat_name_spell_" + (GetOptionString("spellStat") == "cooldown" ? "cooldown" : "duration");
			replacements.Add("spell", LocalizationManager.instance.GetText("spell_name_" + GetOptionString("spell")));
		}
		return LocalizationManager.instance.GetText(key, replacements);
	}
}
