/*
 * Tracks the user's item counts and keeps the effects those items grant active in EffectManager.
 * PreInitialize loads the items config, and Initialize then applies effects for every owned item
 * and offers the Kongregate login bonus. SetItemCount is the single place counts change: it writes
 * into the user's item dictionary, swaps the item's effects, and runs any configured count-changed
 * action. appliedEffects links each item name to the effect instances it created, so they can be
 * removed later on a count change or in Reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemManager : MonoBehaviourSingleton<ItemManager>
{
    // properties
    public bool initialized { get; private set; }
    public ItemsConfig config { get; private set; }

    // applied effects for each item name
    public Dictionary<string, List<BaseEffect>> appliedEffects { get; private set; }

    public void SetDirty()
    {
    }

    public IEnumerator PreInitialize()
    {
        // Reads the "items" section of the "config" file, which GetItemConfigs and every limit and
        // effect lookup depend on.
        config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<ItemsConfig>("config", "items");

        if (config == null)
        {
            StopAllCoroutines();
            yield return null;
        }

        SetDirty();
        yield return null;
    }

    public IEnumerator Initialize()
    {
        // Re-running would apply every item's effects a second time, so Reset clears the flag and
        // the effects first.
        if (!initialized)
        {
            Dictionary<string, int> items = GetItems();
            if (items != null)
            {
                foreach (KeyValuePair<string, int> keyValue in items)
                {
                    // Entries with zero or negative counts grant no effects.
                    if (keyValue.Value <= 0)
                    {
                        continue;
                    }
                    ApplyItemEffects(keyValue.Key);
                }
            }

            // The flag is set before the login bonus call because TryGrantLoginBonusItem requires
            // ItemManager to be initialized.
            initialized = true;
            SetDirty();
            MonoBehaviourSingleton<KongregateManager>.instance.TryGrantLoginBonusItem();
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    public IEnumerator Reset()
    {
        // Cleared first so the Initialize call below is not rejected as a repeat.
        initialized = false;

        if (appliedEffects != null)
        {
            foreach (KeyValuePair<string, List<BaseEffect>> keyValue in appliedEffects)
            {
                foreach (BaseEffect effect in keyValue.Value)
                {
                    if (effect != null)
                    {
                        MonoBehaviourSingleton<EffectManager>.instance.RemoveEffect(effect);
                    }
                }
            }
            // Emptying the map lets Initialize add every item's entry again without hitting a
            // duplicate key.
            appliedEffects.Clear();
        }

        yield return StartCoroutine(Initialize());
    }

    public List<ItemConfig> GetItemConfigs()
    {
        List<ItemConfig> itemConfigs = null;

        if (config != null)
        {
            itemConfigs = config.items;
        }
        else
        {
            Debug.LogWarning("Config is not set.");
        }

        return itemConfigs;
    }

    /// <summary>
    /// Linear search that returns the first config whose name matches exactly, or null when the
    /// name is null or empty, the config is missing, or nothing matches.
    /// </summary>
    public ItemConfig GetItemConfig(string itemName)
    {
        ItemConfig itemConfig = null;

        if (!string.IsNullOrEmpty(itemName))
        {
            List<ItemConfig> itemConfigs = GetItemConfigs();
            if (itemConfigs != null)
            {
                foreach (ItemConfig config in itemConfigs)
                {
                    if ((config != null) && (config.name == itemName))
                    {
                        itemConfig = config;
                        break;
                    }
                }
            }
        }
        else
        {
            Debug.LogWarning("Invalid item name");
        }

        return itemConfig;
    }

    /// <summary>
    /// Returns null when there is no user. Callers then report a count of 0, and SetItemCount
    /// changes nothing.
    /// </summary>
    public Dictionary<string, int> GetItems()
    {
        Dictionary<string, int> items = null;

        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser();
        if (user != null)
        {
            items = user.items;
        }

        return items;
    }

    /// <summary>
    /// A result of 0 means either no config or no cap. AddItem and ApplyItemEffects both treat 0 as
    /// unlimited.
    /// </summary>
    public int GetItemLimit(string itemName)
    {
        int itemLimit = 0;

        ItemConfig itemConfig = GetItemConfig(itemName);
        if (itemConfig != null)
        {
            itemLimit = itemConfig.limit;
        }

        return itemLimit;
    }

    public int GetItemCount(string itemName)
    {
        int itemCount = 0;

        Dictionary<string, int> items = GetItems();
        if (items != null)
        {
            // A missing key leaves itemCount at 0.
            items.TryGetValue(itemName, out itemCount);
        }

        return itemCount;
    }

    public bool HasItem(string itemName)
    {
        return (GetItemCount(itemName) > 0);
    }

    /// <summary>
    /// A positive count stores the value and rebuilds the item's effects so they scale with the new
    /// count. A count of zero or less deletes the entry and its effects.
    /// </summary>
    public void SetItemCount(string itemName, int count)
    {
        Dictionary<string, int> items = GetItems();
        if (items != null)
        {
            if (count > 0)
            {
                if (items.ContainsKey(itemName))
                {
                    items[itemName] = count;
                    // Removing first discards effects built for the old count and frees the
                    // appliedEffects key for the Add inside ApplyItemEffects.
                    RemoveItemEffects(itemName);
                    ApplyItemEffects(itemName);
                }
                else
                {
                    items.Add(itemName, count);
                    ApplyItemEffects(itemName);
                }
            }
            else
            {
                if (items.ContainsKey(itemName))
                {
                    items.Remove(itemName);
                    RemoveItemEffects(itemName);
                }
            }

            // execute itemCountChanged action if there's any
            ItemConfig itemConfig = GetItemConfig(itemName);
            if (itemConfig != null && !string.IsNullOrEmpty(itemConfig.onCountChangedAction))
            {
                ExecuteItemAction(itemConfig.onCountChangedAction);
            }

            SetDirty();
        }
    }

    /// <summary>
    /// Example: with 2 held, count 1 and limit 3, the new count is 3, which is within the limit, so
    /// it is stored. With 3 already held, the new count 4 is rejected and only logged. A negative
    /// count lowers the total, and a total of 0 or less removes the item.
    /// </summary>
    public void AddItem(string itemName, int count = 1)
    {
        int currentCount = GetItemCount(itemName);
        int newCount = currentCount + count;

        int itemLimit = GetItemLimit(itemName);
        if (itemLimit == 0 || newCount <= itemLimit)
        {
            SetItemCount(itemName, newCount);
        }
        else
        {
            Debug.LogError("New count exceeds item limit.");
        }
    }

    private void ApplyItemEffects(ItemConfig itemConfig)
    {
        if (itemConfig != null && itemConfig.effects != null)
        {
            string itemName = itemConfig.name;
            // Effects scale with the count, capped at the limit. For example, count 5 and limit 3
            // apply with 3. A limit of 0 means no cap, as in AddItem.
            int itemLimit = GetItemLimit(itemName);
            int actualCount = itemLimit == 0 ? GetItemCount(itemName) : Mathf.Min(GetItemCount(itemName), itemLimit);
            if (actualCount > 0)
            {
                // The list is stored even when empty, so RemoveItemEffects still finds the item's
                // entry.
                List<BaseEffect> effects = new List<BaseEffect>();
                foreach (EffectConfig effectConfig in itemConfig.effects)
                {
                    // Effects get IDs such as "Item_<name>_<effectType>", which tie each one to
                    // its item and effect type.
                    string effectId = "Item_" + itemName + "_" + effectConfig.effectType;
                    BaseEffect appliedEffect = MonoBehaviourSingleton<EffectManager>.instance.ApplyEffect(
                                    effectConfig.effectType, effectConfig.effectOptions, effectId, actualCount);
                    // Effects that EffectManager does not return are not tracked and so are never
                    // removed by this class.
                    if (appliedEffect != null)
                    {
                        effects.Add(appliedEffect);
                    }
                }

                if (appliedEffects == null)
                {
                    appliedEffects = new Dictionary<string, List<BaseEffect>>();
                }
                appliedEffects.Add(itemName, effects);
            }
        }
    }

    private void ApplyItemEffects(string itemName)
    {
        ApplyItemEffects(GetItemConfig(itemName));
    }

    /// <summary>
    /// Does nothing when the item has no entry, so calling it for an item without effects is
    /// harmless.
    /// </summary>
    private void RemoveItemEffects(string itemName)
    {
        List<BaseEffect> effects = null;

        if (appliedEffects != null && appliedEffects.TryGetValue(itemName, out effects))
        {
            if (effects != null)
            {
                foreach (BaseEffect effect in effects)
                {
                    MonoBehaviourSingleton<EffectManager>.instance.RemoveEffect(effect);
                }
            }
            appliedEffects.Remove(itemName);
        }
    }

    /// <summary>
    /// Maps action names from item configs to calls. A name not listed here only logs a warning.
    /// </summary>
    private void ExecuteItemAction(string actionName)
    {
        switch (actionName)
        {
            case "AdManager.RefreshEffects":
                {
                    MonoBehaviourSingleton<Alvedex.AdManager>.instance.RefreshEffects();
                    break;
                }
            
            default:
                Debug.LogWarning("Unhandled item action " + actionName);
                break;
        }
    }
}
