/*
 * Plain data classes holding game configuration for purchase bundles, items, notifications,
 * platform achievements, PlayFab retries, rating prompts, rewards, shop entries, spells and
 * resource names. They carry only fields and no methods, so any checks or defaults live with the
 * code that fills and reads them. Only ItemConfig, NotificationsConfig, RewardConfig and
 * ShopItemConfig carry the Serializable attribute.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using Alvedex;

public class IAPConfig
{
    public bool disabled;
    public List<IAPBundleConfig> bundles;
}

[Serializable]
public class ItemConfig
{
    public string name;
    public int limit;
    public List<EffectConfig> effects;
    public string onCountChangedAction;
}

public class ItemsConfig
{
    public List<ItemConfig> items;
}
[Serializable]
public class NotificationsConfig
{
    public bool testMode;

    public int quietPeriod;

    public int queueInterval;

    /// <summary>
    /// Both maps are keyed by notification type, so each type has its own starting state and its
    /// own disable flag.
    /// </summary>
    public Dictionary<LocalNotificationType, bool> enabledInitially;
    public Dictionary<LocalNotificationType, bool> canBeDisabled;
}
public class PlatformConfig
{
    public List<PlatformAchievement> achievements;
}
public class PlayFabConfig
{
    public int maxAttempts;
    public List<float> retryAttemptWaitPeriods;
    public List<PlayFabErrorCode> retryableErrorCodes;
}
public class RatingConfig
{
    public List<Dictionary<string, object>> prereqs;
    public int cooldown;
    public int frequencyCap;
    /// <summary>
    /// Each platform gets separate positive and negative links, six strings in all.
    /// </summary>
    public string positiveUrlAndroid;
    public string positiveUrlIOS;
    public string positiveUrlWeb;
    public string negativeUrlAndroid;
    public string negativeUrlIOS;
    public string negativeUrlWeb;
}

[Serializable]
public class RewardConfig
{
    public RewardType type;
    public Dictionary<string, object> parameters;
}
public class ShopConfig
{
    public List<ShopItemConfig> items;
}

[Serializable]
public class ShopItemConfig
{
    public string name;
    public ShopItemPurchaseType purchaseType;
    public List<Dictionary<string, object>> prereqs;
    public string resourceType;
    public BigInteger resourceCost;
    public string iapBundleName;
    public List<RewardConfig> rewards;
    public int featureOrder;
}
public class SpellConfig
{
    public string name;
    public List<Dictionary<string, object>> prereqs;
    public List<EffectConfig> effects;
    public int duration;
    public int cooldown;
}

/// <summary>
/// Resource names are string constants, not an enum, so matches depend on exact string values.
/// </summary>
public class ResourceType
{
    public const string POINTS = "Points";
    public const string PREMIUM = "Premium";
    public const string PRESTIGE = "Prestige";
}
