/*
 * Reads and applies reward definitions from config. Getter methods pull typed values from a
 * reward's parameters dictionary, checking its RewardType first and logging a warning when it does
 * not match. The Apply methods call a getter, validate the value and hand it to the matching
 * manager: ItemManager, ResourceManager, RetirementManager or IdleManager. ApplyReward dispatches
 * one reward by type and ApplyRewards loops over a list, while GetAllResourceRewardAmounts and
 * SummarizeRewards read a list without applying it.
 */
using System;
using System.Collections.Generic;
using Alvedex;
using UnityEngine;

namespace Alvedex
{
    public class RewardHelper
    {
        /// <summary>
        /// Returns the "name" parameter of an Item reward. The result is null when the reward is
        /// null or not an Item, has no parameters, lacks the key, or holds a non-string value; only
        /// the null or wrong-type case logs a warning.
        /// </summary>
        public static string GetItemRewardName(RewardConfig reward)
        {
            string name = null;
            if ((reward != null) && (reward.type == RewardType.Item))
            {
                if (reward.parameters != null)
                {
                    object nameObj = null;
                    if (reward.parameters.TryGetValue("name", out nameObj))
                    {
                        name = nameObj as string;
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return name;
        }

        public static System.Int32 GetItemRewardCount(RewardConfig reward)
        {
            // Defaults to 1, so an Item reward without a "count" parameter grants a single item.
            int count = 1;
            if ((reward != null) && (reward.type == RewardType.Item))
            {
                if (reward.parameters != null)
                {
                    object countObj = null;
                    if (reward.parameters.TryGetValue("count", out countObj))
                    {
                        // Convert.ToInt32 accepts boxed numbers of any numeric type and numeric
                        // strings; a non-numeric string throws FormatException.
                        count = Convert.ToInt32(countObj);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return count;
        }

        public static void ApplyItemReward(RewardConfig reward)
        {
            var itemName = GetItemRewardName(reward);
            if (!String.IsNullOrEmpty(itemName))
            {
                var itemCount = GetItemRewardCount(reward);
                // Zero or negative counts are rejected with a warning rather than passed to
                // ItemManager.
                if (itemCount > 0)
                {
                    MonoBehaviourSingleton<ItemManager>.instance.AddItem(itemName, itemCount);
                }
                else
                {
                    Debug.LogWarning("Invalid Item count " + itemCount);
                }
            }
            else
            {
                Debug.LogWarning("Invalid Item name " + itemName);
            }
        }

        /// <summary>
        /// Takes no parameters: RetirementManager applies whatever prestige it currently holds in
        /// its bank.
        /// </summary>
        public static void ApplyBankedPrestigeReward(RewardConfig reward)
        {
            if ((reward != null) && (reward.type == RewardType.BankedPrestige))
            {
                MonoBehaviourSingleton<RetirementManager>.instance.ApplyBankedPrestige();
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
        }

        public static string GetResourceRewardType(RewardConfig reward)
        {
            string type = null;
            if ((reward != null) && (reward.type == RewardType.Resource))
            {
                if (reward.parameters != null)
                {
                    object typeObj = null;
                    if (reward.parameters.TryGetValue("resourceType", out typeObj))
                    {
                        type = typeObj as string;
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return type;
        }

        public static BigInteger GetResourceRewardAmount(RewardConfig reward)
        {
            // Stays null when the amount is missing, so callers test for null before comparing.
            BigInteger amount = null;
            if ((reward != null) && (reward.type == RewardType.Resource))
            {
                if (reward.parameters != null)
                {
                    object amountObj = null;
                    if (reward.parameters.TryGetValue("resourceAmount", out amountObj))
                    {
                        // The amount must be stored as a string; `as string` turns any other value
                        // into null before it reaches the BigInteger constructor.
                        amount = new BigInteger(amountObj as string);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return amount;
        }

        public static void ApplyResourceReward(RewardConfig reward)
        {
            var resourceType = GetResourceRewardType(reward);
            if (!String.IsNullOrEmpty(resourceType))
            {
                var resourceAmount = GetResourceRewardAmount(reward);
                // A null amount is refused before the comparison, and zero or negative amounts are
                // refused as well.
                if ((resourceAmount != null) && (resourceAmount > 0))
                {
                    MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource(resourceType, resourceAmount, null);
                }
                else
                {
                    Debug.LogWarning("Invalid Resource amount " + resourceAmount);
                }
            }
            else
            {
                Debug.LogWarning("Invalid Resource type " + resourceType);
            }
        }

        /// <summary>
        /// Sums positive Resource rewards per resource type and skips other reward types, empty
        /// types and non-positive amounts; a null list gives an empty map. For example, rewards of
        /// 100 cash and 50 cash give {"cash": 150}.
        /// </summary>
        public static Dictionary<string, BigInteger> GetAllResourceRewardAmounts(IList<RewardConfig> rewards)
        {
            Dictionary<string, BigInteger> resourceMap = new Dictionary<string, BigInteger>();

            if (rewards != null)
            {
                foreach (var reward in rewards)
                {
                    // Filtering on type here keeps the getters below from logging "Invalid reward"
                    // for non-Resource entries.
                    if (reward.type == RewardType.Resource)
                    {
                        var resourceType = GetResourceRewardType(reward);
                        if (!String.IsNullOrEmpty(resourceType))
                        {
                            var resourceAmount = GetResourceRewardAmount(reward);
                            if ((resourceAmount != null) && (resourceAmount > 0))
                            {
                                // Rewards that share a resourceType are summed.
                                BigInteger sum;
                                resourceMap[resourceType] = resourceMap.TryGetValue(resourceType, out sum) ? sum + resourceAmount : resourceAmount;
                            }
                        }
                    }
                }
            }

            return resourceMap;
        }

        public static int GetTimeWarpRewardPeriod(RewardConfig reward)
        {
            // Defaults to 0, which ApplyTimeWarpReward rejects, so a TimeWarp reward without
            // "period" does nothing but warn.
            int period = 0;
            if ((reward != null) && (reward.type == RewardType.TimeWarp))
            {
                if (reward.parameters != null)
                {
                    object periodObj = null;
                    if (reward.parameters.TryGetValue("period", out periodObj))
                    {
                        period = Convert.ToInt32(periodObj);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
            return period;
        }

        public static void ApplyTimeWarpReward(RewardConfig reward)
        {
            int period = GetTimeWarpRewardPeriod(reward);
            if (period > 0)
            {
                MonoBehaviourSingleton<IdleManager>.instance.ProcessTimeWarp(period);
            }
            else
            {
                Debug.LogWarning("Invalid TimeWarp period " + period);
            }
        }

        public static void ApplyReward(RewardConfig reward)
        {
            if (reward != null)
            {
                // Each case calls an Apply method that checks the type again, so those methods can
                // also be called directly with any reward.
                switch (reward.type)
                {
                    case RewardType.BankedPrestige:
                        ApplyBankedPrestigeReward(reward);
                        break;
                    case RewardType.Item:
                        ApplyItemReward(reward);
                        break;
                    case RewardType.Resource:
                        ApplyResourceReward(reward);
                        break;
                    case RewardType.TimeWarp:
                        ApplyTimeWarpReward(reward);
                        break;
                    default:
                        // Types without a case are logged and skipped, leaving the reward
                        // unapplied.
                        Debug.LogWarning("Unhandled reward type " + reward.type);
                        break;
                }
            }
            else
            {
                Debug.LogWarning("Invalid reward");
            }
        }

        /// <summary>
        /// Applies rewards in list order. A null list does nothing, and a null entry only logs a
        /// warning through ApplyReward.
        /// </summary>
        public static void ApplyRewards(IList<RewardConfig> rewards)
        {
            if (rewards != null)
            {
                foreach (var reward in rewards)
                {
                    ApplyReward(reward);
                }
            }
        }

        /// <summary>
        /// Builds a comma-separated line from the rewards. For example, an Item with count 5 and a
        /// TimeWarp of period 3600 give "+5 megaphone, TimeWarp 3600". A null list gives an empty
        /// string.
        /// </summary>
        public static string SummarizeRewards(IList<RewardConfig> rewards)
        {
            string summary = String.Empty;
            if (rewards != null)
            {
                List<string> rewardList = new List<string>();
                foreach (var reward in rewards)
                {
                    string itemSummary = null;
                    switch (reward.type)
                    {
                        case RewardType.BankedPrestige:
                            // Shows RetirementManager's current banked prestige, since the reward
                            // itself carries no amount.
                            itemSummary = "BankedPrestige " + MonoBehaviourSingleton<RetirementManager>.instance.prestigeInBank;
                            break;
                        case RewardType.Item:
                            var itemName = GetItemRewardName(reward);
                            // Shows the item's count parameter, for example "+5 megaphone".
                            itemSummary = "+" + GetItemRewardCount(reward) + " " + itemName;
                            break;
                        case RewardType.Resource:
                            var resourceType = GetResourceRewardType(reward);
                            var resourceAmount = GetResourceRewardAmount(reward);
                            // A missing amount or type is null and is concatenated as empty text,
                            // for example "+ cash".
                            itemSummary = "+" + resourceAmount + " " + resourceType;
                            break;
                        case RewardType.TimeWarp:
                            BigInteger period = GetTimeWarpRewardPeriod(reward);
                            itemSummary = "TimeWarp " + period;
                            break;
                        default:
                            Debug.LogWarning("Unhandled reward type " + reward.type);
                            break;
                    }
                    // An unhandled type adds null, which String.Join renders as empty text between
                    // separators.
                    rewardList.Add(itemSummary);
                }
                summary = String.Join(", ", rewardList.ToArray());
            }
            return summary;
        }
    }
}
