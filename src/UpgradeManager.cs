using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

/// <summary>
/// Loads the upgrades, sells them for their cost in any resource and keeps the effects of the
/// bought ones (saved by name in UserModel.upgrades) applied.
/// </summary>
public class UpgradeManager : MonoBehaviourSingleton<UpgradeManager>
{
	public delegate void UpgradeItemConfigDelegate(UpgradeItemConfig config);
	public event UpgradeItemConfigDelegate upgradePurchasedCallbacks;

	public bool initialized { get; private set; }

	/// <summary>
	/// Seconds between checks for upgrades newly unlocked by play (elections, investments).
	/// </summary>
	private const float UNLOCK_CHECK_INTERVAL = 1f;

	private float m_unlockCheckTimer;
	private List<UpgradeItemConfig> m_upgradeItemConfigs = new List<UpgradeItemConfig>();
	private Dictionary<string, UpgradeItemConfig> m_upgradeItemConfigsByName = new Dictionary<string, UpgradeItemConfig>();
	/// <summary>
	/// Effects of the bought upgrades by upgrade name, so Reset can remove them before reapplying.
	/// </summary>
	private Dictionary<string, BaseEffect> m_appliedEffects = new Dictionary<string, BaseEffect>();

	public IEnumerator PreInitialize()
	{
		List<UpgradeItemConfig> configs = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<List<UpgradeItemConfig>>("config", "upgrades");
		if (configs == null)
		{
			Debug.LogError("Upgrades config not found.");
			StopAllCoroutines();
			yield return null;
		}

		m_upgradeItemConfigs = configs;
		m_upgradeItemConfigsByName.Clear();
		foreach (UpgradeItemConfig config in configs)
		{
			m_upgradeItemConfigsByName.Add(config.name, config);
		}

		yield return null;
	}

	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			// reapply the effects of the bought upgrades
			List<string> upgrades = GetUpgrades();
			if (upgrades != null)
			{
				foreach (string upgradeName in upgrades)
				{
					UpgradeItemConfig config = GetUpgradeItemConfig(upgradeName);
					if (config != null)
					{
						ApplyUpgradeEffect(config);
					}
				}
			}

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

		foreach (BaseEffect effect in m_appliedEffects.Values)
		{
			if (effect != null)
			{
				MonoBehaviourSingleton<EffectManager>.instance.RemoveEffect(effect);
			}
		}
		m_appliedEffects.Clear();

		yield return StartCoroutine(Initialize());
	}

	private void Update()
	{
		if (initialized && GameManager.IsReady())
		{
			m_unlockCheckTimer += Time.deltaTime;
			if (m_unlockCheckTimer >= UNLOCK_CHECK_INTERVAL)
			{
				m_unlockCheckTimer = 0f;
				PushUnlockedUpgrades();
			}
		}
	}

	/// <summary>
	/// Upgrades not bought yet whose prerequisites pass.
	/// </summary>
	public IEnumerable<UpgradeItemConfig> GetPurchasableUpgradeItemConfigs()
	{
		List<UpgradeItemConfig> result = new List<UpgradeItemConfig>();
		foreach (UpgradeItemConfig config in m_upgradeItemConfigs)
		{
			if (!HasCompletedUpgrade(config.name) && PrerequisiteHelper.CheckPrerequisites(config.prereqs))
			{
				result.Add(config);
			}
		}

		return result;
	}

	public int GetCurrentUpgradesCount()
	{
		List<string> upgrades = GetUpgrades();
		return upgrades != null ? upgrades.Count : 0;
	}

	public bool HasCompletedUpgrade(string upgradeName)
	{
		List<string> upgrades = GetUpgrades();
		return upgrades != null && upgrades.Contains(upgradeName);
	}

	/// <summary>
	/// Checks prerequisites and cost, pays, applies the effect, records and saves the upgrade, then
	/// tells listeners and shows upgrades this purchase unlocked.
	/// </summary>
	public bool PurchaseUpgrade(string upgradeName)
	{
		UpgradeItemConfig config = GetUpgradeItemConfig(upgradeName);
		if (config == null)
		{
			return false;
		}

		if (HasCompletedUpgrade(upgradeName))
		{
			Debug.LogError("upgrade " + upgradeName + " is already purchased.");
			return false;
		}

		if (!PrerequisiteHelper.CheckPrerequisites(config.prereqs))
		{
			Debug.LogError("upgrade prereqs for " + upgradeName + " are not met.");
			return false;
		}

		ResourceManager resourceManager = MonoBehaviourSingleton<ResourceManager>.instance;
		if (!resourceManager.HasResourceAmounts(config.cost))
		{
			return false;
		}

		List<string> upgrades = GetUpgrades();
		if (upgrades == null)
		{
			Debug.LogError("Unable to retrieve user upgrades.");
			return false;
		}

		// setup the event before the cost is taken, so it carries the spend
		EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent()
		{
			type = "Upgrade",
			summary = upgradeName,
			context = "UpgradesDialog"
		};

		resourceManager.ModifyResources(config.cost, null, true);
		ApplyUpgradeEffect(config);
		upgrades.Add(upgradeName);

		MonoBehaviourSingleton<SessionManager>.instance.SaveUser();

		AnalyticsHelper.TrackEvent(analyticsEvent);

		if (upgradePurchasedCallbacks != null)
		{
			upgradePurchasedCallbacks(config);
		}

		MonoBehaviourSingleton<AchievementManager>.instance.NotifyUpgradePurchased(GetCurrentUpgradesCount());

		PushUnlockedUpgrades();

		return true;
	}

	/// <summary>
	/// Shows upgrades whose prerequisites now pass in the upgrades dialog, which skips those it lists.
	/// </summary>
	private void PushUnlockedUpgrades()
	{
		if (UpgradesDialog.instance && UpgradesDialog.instance.populated)
		{
			foreach (UpgradeItemConfig unlockedConfig in GetPurchasableUpgradeItemConfigs())
			{
				UpgradesDialog.instance.PushNewUpgrade(unlockedConfig);
			}
		}
	}

	private UpgradeItemConfig GetUpgradeItemConfig(string upgradeName)
	{
		UpgradeItemConfig config = null;
		if (!m_upgradeItemConfigsByName.TryGetValue(upgradeName, out config))
		{
			Debug.LogError("upgrade config " + upgradeName + " not found.");
		}

		return config;
	}

	private void ApplyUpgradeEffect(UpgradeItemConfig config)
	{
		if (string.IsNullOrEmpty(config.effectType) || m_appliedEffects.ContainsKey(config.name))
		{
			return;
		}

		m_appliedEffects[config.name] = MonoBehaviourSingleton<EffectManager>.instance.ApplyEffect(config.effectType, config.effectOptions, "Upgrade_" + config.name);
	}

	private List<string> GetUpgrades()
	{
		UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser();
		return user != null ? user.upgrades : null;
	}
}
