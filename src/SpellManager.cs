using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

/// <summary>
/// Loads the spells and casts them. A cast saves its server time in UserModel.spells; the spell's
/// effects hold for its duration stat, then it cools down for its cooldown stat and can be cast
/// again.
/// </summary>
public class SpellManager : MonoBehaviourSingleton<SpellManager>
{
	public bool initialized { get; private set; }
	public Dictionary<string, SpellConfig> spellConfigsByName { get; private set; }

	private List<SpellConfig> m_spellConfigs = new List<SpellConfig>();
	/// <summary>
	/// Effects of the spells now active, by spell name.
	/// </summary>
	private Dictionary<string, List<BaseEffect>> m_appliedEffects = new Dictionary<string, List<BaseEffect>>();

	public IEnumerator PreInitialize()
	{
		List<SpellConfig> configs = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<List<SpellConfig>>("config", "spells");
		if (configs == null)
		{
			Debug.LogError("Spells config not found.");
			StopAllCoroutines();
			yield return null;
		}

		m_spellConfigs = configs;
		spellConfigsByName = new Dictionary<string, SpellConfig>();
		foreach (SpellConfig config in configs)
		{
			spellConfigsByName.Add(config.name, config);
		}

		yield return null;
	}

	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			// reapply the effects of spells cast before and still running
			RefreshSpellEffects();

			initialized = true;

			yield return null;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
	}

	public IEnumerator Reset()
	{
		initialized = false;

		foreach (string spellName in new List<string>(m_appliedEffects.Keys))
		{
			RemoveSpellEffects(spellName);
		}

		yield return StartCoroutine(Initialize());
	}

	private void Update()
	{
		if (initialized && GameManager.IsReady())
		{
			RefreshSpellEffects();
		}
	}

	/// <summary>
	/// A new list on each call, holding the configs whose prerequisites pass.
	/// </summary>
	public List<SpellConfig> GetUnlockedSpellConfigs()
	{
		List<SpellConfig> result = new List<SpellConfig>();
		foreach (SpellConfig config in m_spellConfigs)
		{
			if (PrerequisiteHelper.CheckPrerequisites(config.prereqs))
			{
				result.Add(config);
			}
		}

		return result;
	}

	public bool CanCastSpell(string spellName)
	{
		SpellConfig config = null;
		if (!initialized || spellConfigsByName == null || !spellConfigsByName.TryGetValue(spellName, out config))
		{
			return false;
		}

		return PrerequisiteHelper.CheckPrerequisites(config.prereqs) && GetActiveTimeRemaining(spellName) <= 0 && GetCooldownTimeRemaining(spellName) <= 0;
	}

	public bool CastSpell(string spellName)
	{
		Dictionary<string, int> spells = GetSpells();
		if (spells == null || !CanCastSpell(spellName))
		{
			Debug.LogError("spell " + spellName + " cannot be cast.");
			return false;
		}

		spells[spellName] = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
		ApplySpellEffects(spellConfigsByName[spellName]);

		MonoBehaviourSingleton<SessionManager>.instance.SaveUser();

		return true;
	}

	/// <summary>
	/// Seconds the spell's effects still hold; 0 when not active.
	/// </summary>
	public int GetActiveTimeRemaining(string spellName)
	{
		int castTime = GetCastTime(spellName);
		if (castTime <= 0)
		{
			return 0;
		}

		int duration = GetStatSeconds(StatUtil.GetSpellDurationStatName(spellName));
		int remaining = castTime + duration - MonoBehaviourSingleton<TimeManager>.instance.serverTime;
		return Mathf.Clamp(remaining, 0, duration);
	}

	/// <summary>
	/// Seconds of cooldown left after the active time; the full cooldown while the spell is active.
	/// </summary>
	public int GetCooldownTimeRemaining(string spellName)
	{
		int castTime = GetCastTime(spellName);
		if (castTime <= 0)
		{
			return 0;
		}

		int duration = GetStatSeconds(StatUtil.GetSpellDurationStatName(spellName));
		int cooldown = GetStatSeconds(StatUtil.GetSpellCooldownStatName(spellName));
		int remaining = castTime + duration + cooldown - MonoBehaviourSingleton<TimeManager>.instance.serverTime;
		return Mathf.Clamp(remaining, 0, cooldown);
	}

	/// <summary>
	/// Applies the effects of spells that became active and removes those of spells that ended.
	/// </summary>
	private void RefreshSpellEffects()
	{
		foreach (SpellConfig config in m_spellConfigs)
		{
			bool active = GetActiveTimeRemaining(config.name) > 0;
			bool applied = m_appliedEffects.ContainsKey(config.name);
			if (active && !applied)
			{
				ApplySpellEffects(config);
			}
			else if (!active && applied)
			{
				RemoveSpellEffects(config.name);
			}
		}
	}

	private void ApplySpellEffects(SpellConfig config)
	{
		List<BaseEffect> effects = new List<BaseEffect>();
		if (config.effects != null)
		{
			foreach (EffectConfig effectConfig in config.effects)
			{
				BaseEffect effect = MonoBehaviourSingleton<EffectManager>.instance.ApplyEffect(effectConfig.effectType, effectConfig.effectOptions, "Spell_" + config.name + "_" + effectConfig.effectType);
				if (effect != null)
				{
					effects.Add(effect);
				}
			}
		}

		m_appliedEffects[config.name] = effects;
	}

	private void RemoveSpellEffects(string spellName)
	{
		List<BaseEffect> effects = null;
		if (m_appliedEffects.TryGetValue(spellName, out effects))
		{
			foreach (BaseEffect effect in effects)
			{
				MonoBehaviourSingleton<EffectManager>.instance.RemoveEffect(effect);
			}

			m_appliedEffects.Remove(spellName);
		}
	}

	private int GetCastTime(string spellName)
	{
		int castTime = 0;
		Dictionary<string, int> spells = GetSpells();
		if (spells != null)
		{
			spells.TryGetValue(spellName, out castTime);
		}

		return castTime;
	}

	private int GetStatSeconds(string statName)
	{
		return BigInteger.ToInt32(MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue(statName));
	}

	private Dictionary<string, int> GetSpells()
	{
		UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser();
		return user != null ? user.spells : null;
	}
}
