using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class GameplayStatManager : MonoBehaviourSingleton<GameplayStatManager>
{
	public delegate void StatNameDelegeate(string statName);

	public event StatNameDelegeate statChangedCallbacks;

	public bool initialized
	{
		get;
		private set;
	}

	public Dictionary<string, GameplayStat> gameplayStats
	{
		get;
		private set;
	}

	public GameplayStatManager()
	{
		this.gameplayStats = new Dictionary<string, GameplayStat>();
	}

	public IEnumerator PreInitialize()
	{
		yield return null;
	}

	public IEnumerator Initialize()
	{
		if(!initialized)
		{
			// Add Gameplay Stats
			GameConfig config = GameManager.GetConfig();
			if(config != null)
			{
				AddGameplayStat(new ClickBonusStat("click_bonus", config.baseClickBonus));
				AddGameplayStat(new GameplayStat("staffers", 0));
				AddGameplayStat(new StafferBonusStat("staffer_bonus", 0));
			}
			else
			{
				Debug.LogWarning("Game config is not set.");
			}

			// Add Gameplay Stats from Investments config
			InvestmentsConfig investmentsConfig = MonoBehaviourSingleton<InvestmentManager>.instance.config;
			if(investmentsConfig != null)
			{
				MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new GameplayStat("investment_bonus_from_prestige_percent", investmentsConfig.baseInvestmentBonusFromPrestigePercent));
			}
			else
			{
				Debug.LogWarning("Investments config not found.");
			}

			// Add Investment Cost and Bonus Gameplay Stats
			Dictionary<string, InvestmentItemConfig> investmentConfigs = MonoBehaviourSingleton<InvestmentManager>.instance.investmentConfigsByName;
			if(investmentConfigs != null)
			{
				foreach(InvestmentItemConfig investmentConfig in investmentConfigs.Values)
				{
					string costStatName = StatUtil.GetInvestmentCostStatName(investmentConfig.name);
					MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new InvestmentCostStat(investmentConfig, costStatName, investmentConfig.cost));

					string bonusStatName = StatUtil.GetInvestmentBonusStatName(investmentConfig.name);
					MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new InvestmentBonusStat(investmentConfig, bonusStatName, investmentConfig.bonus));
				}
			}
			else
			{
				Debug.LogWarning("Investment configs not found.");
			}

			// Add Spell Duration and Cooldown Gameplay Stats
			Dictionary<string, SpellConfig> spellConfigs = MonoBehaviourSingleton<SpellManager>.instance.spellConfigsByName;
			if(spellConfigs != null)
			{
				foreach(SpellConfig currConfig in spellConfigs.Values)
				{
					string durationStatName = StatUtil.GetSpellDurationStatName(currConfig.name);
					MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new SpellDurationStat(currConfig.name, durationStatName, currConfig.duration));

					string cooldownStatName = StatUtil.GetSpellCooldownStatName(currConfig.name);
					MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new SpellCooldownStat(currConfig.name, cooldownStatName, currConfig.cooldown));
				}
			}
			else
			{
				Debug.LogWarning("Spell configs not found.");
			}

			// Add Election Funds and Goal Gameplay Stats
			MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new ElectionFundsStat("election_funds"));
			MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStat(new ElectionGoalStat("election_goal"));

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
		gameplayStats.Clear();
		yield return StartCoroutine(Initialize());
	}

	void Update()
	{
		if(initialized && GameManager.IsReady())
		{
			foreach(GameplayStat gameplayStat in gameplayStats.Values)
			{
				gameplayStat.Update();
			}
		}
	}

	void LateUpdate()
	{
		if(initialized && GameManager.IsReady())
		{
			foreach(GameplayStat gameplayStat in gameplayStats.Values)
			{
				gameplayStat.LateUpdate();
			}
		}
	}

	private void BroadcastGameplayStatChange(string statName)
	{
		if(statChangedCallbacks != null)
		{
			statChangedCallbacks(statName);
		}
	}

	public GameplayStat GetGameplayStat(string statName)
	{
		if(gameplayStats.ContainsKey(statName))
		{
			return gameplayStats[statName];
		}

		return null;
	}

	public BigInteger GetGameplayStatValue(string statName)
	{
		if(gameplayStats.ContainsKey(statName))
		{
			return gameplayStats[statName].statValue;
		}

		return new BigInteger(0);
	}

	public bool HasGameplayStat(string statName)
	{
		return gameplayStats.ContainsKey(statName);
	}

	public void AddGameplayStat(GameplayStat stat)
	{
		if(stat == null)
		{
			Debug.LogError("gameplay stat is null.");
			return;
		}

		_debug(stat.statName + " added.");
		gameplayStats.Add(stat.statName, stat);
		BroadcastGameplayStatChange(stat.statName);
	}

	public void ModifyGameplayStatBase(string statName, BigInteger delta)
	{
		if(!gameplayStats.ContainsKey(statName))
		{
			Debug.LogWarning(statName + " is not a registered gameplay stat.");
			return;
		}

		_debug(statName + " modifying base by " + delta.ToString() + ".");
		gameplayStats[statName].ModifyBase(delta);
		BroadcastGameplayStatChange(statName);
	}

	public void AddGameplayStatMultiplier(string statName, GameplayStatModifier mod)
	{
		if(!gameplayStats.ContainsKey(statName))
		{
			Debug.LogWarning(statName + " is not a registered gameplay stat.");
			return;
		}

		_debug("Adding multiplier " + mod.id + " to " + statName + ".");
		gameplayStats[statName].AddMultiplier(mod);
		BroadcastGameplayStatChange(statName);
	}

	public void RemoveGameplayStatMultipliersWithId(string statName, string id)
	{
		if(!gameplayStats.ContainsKey(statName))
		{
			Debug.LogWarning(statName + " is not a registered gameplay stat.");
			return;
		}

		_debug("Removing multipliers with id " + id + " from " + statName + ".");
		gameplayStats[statName].RemoveMultipliersWithId(id);
		BroadcastGameplayStatChange(statName);
	}

	public void AddGameplayStatAdditive(string statName, GameplayStatModifier mod)
	{
		if(!gameplayStats.ContainsKey(statName))
		{
			Debug.LogWarning(statName + " is not a registered gameplay stat.");
			return;
		}

		_debug("Adding additive " + mod.id + " to " + statName + ".");
		gameplayStats[statName].AddAdditive(mod);
		BroadcastGameplayStatChange(statName);
	}

	public void RemoveGameplayStatAdditiveWithId(string statName, string id)
	{
		if(!gameplayStats.ContainsKey(statName))
		{
			Debug.LogWarning(statName + " is not a registered gameplay stat.");
			return;
		}

		_debug("Removing additives with id " + id + " from " + statName + ".");
		gameplayStats[statName].RemoveAdditivesWithId(id);
		BroadcastGameplayStatChange(statName);
	}

	public BigInteger GetClickBonus()
	{
		return GetGameplayStatValue("click_bonus");
	}

	public BigInteger GetStafferBonus()
	{
		return GetGameplayStatValue("staffer_bonus");
	}

	private static void _debug(string message)
	{
        #if DEBUG_GAMEPLAY_STATS
		Debug.Log(message);
        #endif
	}
}
