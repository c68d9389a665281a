using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alvedex;

/// <summary>
/// Sells the items of config/shop: resource items are paid from the player's balance and their
/// rewards applied here; IAP items are bought as their bundle through IAPManager.
/// </summary>
public class ShopManager : MonoBehaviourSingleton<ShopManager>
{
	public bool initialized { get; private set; }

	private ShopConfig m_config;

	public IEnumerator PreInitialize()
	{
		m_config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<ShopConfig>("config", "shop");
		if (m_config == null)
		{
			Debug.LogError("Shop config not found.");
		}

		yield return null;
	}

	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			initialized = true;

			// Purchases paid but left unprovisioned by an earlier session are granted now.
			MonoBehaviourSingleton<IAPManager>.instance.ProcessPendingProvisions();
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}

		yield return null;
	}

	public ShopItemConfig GetShopItemConfig(string name)
	{
		if (m_config != null && m_config.items != null)
		{
			foreach (ShopItemConfig itemConfig in m_config.items)
			{
				if (itemConfig != null && itemConfig.name == name)
				{
					return itemConfig;
				}
			}
		}

		Debug.LogError("Shop item " + name + " not found.");
		return null;
	}

	public bool IsShopItemActive(ShopItemConfig itemConfig)
	{
		bool active = itemConfig != null && PrerequisiteHelper.CheckPrerequisites(itemConfig.prereqs);

		if (active && itemConfig.purchaseType == ShopItemPurchaseType.IAP)
		{
			IAPBundleConfig bundleConfig = MonoBehaviourSingleton<IAPManager>.instance.GetBundleConfig(itemConfig.iapBundleName);
			active = bundleConfig != null && MonoBehaviourSingleton<IAPManager>.instance.IsBundleActive(bundleConfig);
		}

		// An item reward the player cannot hold more of is sold out.
		if (active && itemConfig.rewards != null)
		{
			foreach (RewardConfig reward in itemConfig.rewards)
			{
				if (reward != null && reward.type == RewardType.Item)
				{
					string itemName = RewardHelper.GetItemRewardName(reward);
					int itemLimit = MonoBehaviourSingleton<ItemManager>.instance.GetItemLimit(itemName);
					int itemCount = MonoBehaviourSingleton<ItemManager>.instance.GetItemCount(itemName);
					active = active && (itemLimit == 0 || itemCount + RewardHelper.GetItemRewardCount(reward) <= itemLimit);
				}
			}
		}

		return active;
	}

	public List<ShopItemConfig> GetActiveShopItemConfigs()
	{
		List<ShopItemConfig> activeConfigs = new List<ShopItemConfig>();

		if (m_config != null && m_config.items != null)
		{
			foreach (ShopItemConfig itemConfig in m_config.items)
			{
				if (IsShopItemActive(itemConfig))
				{
					activeConfigs.Add(itemConfig);
				}
			}
		}

		return activeConfigs;
	}

	/// <summary>
	/// The active item with the lowest positive featureOrder; items with 0 are never featured.
	/// </summary>
	public ShopItemConfig GetFeaturedShopItemConfig()
	{
		ShopItemConfig featuredConfig = null;

		foreach (ShopItemConfig itemConfig in GetActiveShopItemConfigs())
		{
			if (itemConfig.featureOrder > 0 && (featuredConfig == null || itemConfig.featureOrder < featuredConfig.featureOrder))
			{
				featuredConfig = itemConfig;
			}
		}

		return featuredConfig;
	}

	/// <summary>
	/// onDone (may be null) reports whether the item was paid for and its rewards granted.
	/// </summary>
	public void PurchaseShopItem(ShopItemConfig itemConfig, UnityAction<bool> onDone)
	{
		if (itemConfig == null)
		{
			FinishPurchase(onDone, false);
		}
		else if (itemConfig.purchaseType == ShopItemPurchaseType.IAP)
		{
			IAPManager iapManager = MonoBehaviourSingleton<IAPManager>.instance;
			if (iapManager.HasPendingPurchase() || iapManager.GetBundleConfig(itemConfig.iapBundleName) == null)
			{
				Debug.LogWarning("Cannot purchase bundle " + itemConfig.iapBundleName);
				FinishPurchase(onDone, false);
				return;
			}

			// IAPManager counts every provisioned purchase of a bundle, so a higher count means this
			// purchase was paid and granted.
			string counterName = "IAPPurchase_" + itemConfig.iapBundleName;
			int purchaseCount = MonoBehaviourSingleton<UserManager>.instance.GetCounter(counterName);
			iapManager.Purchase(itemConfig.iapBundleName, itemConfig.name, (IAPPurchase purchase) =>
			{
				FinishPurchase(onDone, MonoBehaviourSingleton<UserManager>.instance.GetCounter(counterName) > purchaseCount);
			});
		}
		else
		{
			ResourceManager resourceManager = MonoBehaviourSingleton<ResourceManager>.instance;
			if (!resourceManager.HasResourceAmount(itemConfig.resourceType, itemConfig.resourceCost))
			{
				Debug.LogWarning("Not enough " + itemConfig.resourceType + " for " + itemConfig.name);
				FinishPurchase(onDone, false);
				return;
			}

			resourceManager.ModifyResource(itemConfig.resourceType, -itemConfig.resourceCost, null);
			RewardHelper.ApplyRewards(itemConfig.rewards);
			MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
			FinishPurchase(onDone, true);
		}
	}

	private void FinishPurchase(UnityAction<bool> onDone, bool success)
	{
		if (onDone != null)
		{
			onDone(success);
		}
	}
}
