/*
 * Loads trait definitions from config, tracks which traits the current user has chosen, and
 * applies each chosen trait's effect through EffectManager. PreInitialize must run first: it fills
 * traitItemConfigs and the by-name lookup from the TraitsConfig file list. Initialize then
 * reapplies every trait stored in the user's traits map, and SelectTrait adds new ones after
 * checking free slots. The stored value per trait is a created-at time, so a value above zero is
 * what marks a trait as chosen. Slot counts come from comparing config.candidateLevelUnlocks with
 * CandidateManager's candidate level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

/// <summary>
/// TraitsManager is a singleton that handles traits config, selected traits and their effects.
/// </summary>
public class TraitsManager : MonoBehaviourSingleton<TraitsManager> {
    // trait item config delegate.
    // invoke this after traits have been selected.
    public delegate void TraitItemConfigDelegate(TraitItemConfig config);

    //
    // public
    //
    
    // delegates.
    public event TraitItemConfigDelegate traitSelectedCallbacks;

    // initialized.
    public bool initialized { get; private set; }
    
    // config.
    public TraitsConfig config { get; private set; }
    
    /// <summary>
    /// Keeps the order the config files list them in; the lookup beside it holds the same items
    /// keyed by name.
    /// </summary>
    public List<TraitItemConfig> traitItemConfigs { get; private set; }
    public Dictionary<string, TraitItemConfig> traitItemConfigLookUp { get; private set; }
    
    // the current selected traits.
    public List<string> selectedTraits { get; private set; }
    
    // the current applied effects. (trait name/effect).
    public Dictionary<string, BaseEffect> appliedEffects { get; private set; }
    
	//
    // constructor
	//
    public TraitsManager() {
        // Built in the constructor so every collection is non-null even before PreInitialize has
        // loaded anything.
        traitItemConfigs = new List<TraitItemConfig>();
        traitItemConfigLookUp = new Dictionary<string, TraitItemConfig>();

        selectedTraits = new List<string>();
        appliedEffects = new Dictionary<string, BaseEffect>();
    }
    
    //
    // public (persistence)
    //
	
	// marks save data as dirty.
	public void SetDirty() {
	}
	
	//
	// public
	//
	public IEnumerator PreInitialize() {
	    // When the traits config is missing, StopAllCoroutines ends coroutines run on this
	    // behaviour, so the loading below is not reached when PreInitialize runs as one of them.
	    config = ConfigManager.instance.GetConfig<TraitsConfig>("config", "traits");
	    if (config == null) {
	        StopAllCoroutines();
	        yield return null;
	    }
	
	    // Both collections are cleared first so a second PreInitialize does not repeat items; the
	    // lookup's Add throws on a name it already holds.
	    traitItemConfigs.Clear();
        traitItemConfigLookUp.Clear();
        // Each entry in config.traits names one file under config/traits holding a list of items;
        // a file that fails to load is logged and skipped.
        foreach (var configFileName in config.traits) {
            var configItems = ConfigManager.instance.GetConfig<List<TraitItemConfig>>("config/traits", configFileName);
            if (configItems == null) {
                Debug.LogError("unable to load upgrade config file " + configFileName + ".");
                continue;
            }
            
            foreach (var configItem in configItems) {
                traitItemConfigs.Add(configItem);
                // Dictionary.Add throws if two files define the same trait name.
                traitItemConfigLookUp.Add(configItem.name, configItem);
            }
        }
        
        SetDirty();
    
        yield return null;
    }
    
    public IEnumerator Initialize() {
        // A second call only logs a warning; repeating the loop would hit appliedEffects.Add with
        // keys already present, which throws.
        if (!initialized) {
            // apply selected traits.
            var traits = GetTraits();
            if (traits != null) {
                foreach (var trait in traits) {
                    // Only traits with a created-at above zero are applied; an entry holding zero
                    // is treated as not chosen.
                    if (trait.Value > 0) {
                        ApplyTrait(trait.Key);
                    }
                }
            }
            
            initialized = true;
            SetDirty();
            
            yield return null;
        } else {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }
    
    /// <summary>
    /// Removes every applied effect and empties selectedTraits but keeps the user's traits map, so
    /// the Initialize run here reapplies the same stored traits.
    /// </summary>
    public IEnumerator Reset() {
        initialized = false;
        
        ResetSelectedTraits();
        
        yield return StartCoroutine(Initialize());
    }

    // checks if the traits feature is enabled.
    public bool IsFeatureEnabled() {
        return false;
    }
    
    // has selected trait.
    public bool HasSelectedTrait(string traitName) {
        // Reads the user's stored data, not selectedTraits, so a stored trait counts here even if
        // its effect failed to apply.
        return GetTraitCreatedAt(traitName) > 0;
    }

    // trait slots.
    public int GetAvailableTraitSlots() {
        // For unlocks [2, 5, 9] at candidate level 6 with one trait chosen: 2 unlocked minus 1
        // selected leaves 1 slot.
        return GetUnlockedTraitSlots() - GetSelectedTraitSlots();
    }
    
    public int GetSelectedTraitSlots() {
        return selectedTraits.Count;
    }

    // candidate level required to unlock a trait slot.
    public List<int> GetCandidateLevelUnlocks() {
        var result = (List<int>) null;
        if (config != null) {
            result = config.candidateLevelUnlocks;
        }
        
        return result;
    }
    
    // checks if a trait slot unlocks at the specified candidate level.
    public bool DoesTraitUnlockAtLevel(int candidateLevel) {
        var result = false;
        var candidateLevelUnlocks = GetCandidateLevelUnlocks();
        if (candidateLevelUnlocks != null) {
            result = candidateLevelUnlocks.Contains(candidateLevel);
        }
        
        return result;
    }
    
    // the number of trait slots a player has unlocked.
    public int GetUnlockedTraitSlots() {
        var result = 0;
        var candidateLevelUnlocks = GetCandidateLevelUnlocks();
        if (candidateLevelUnlocks != null) {
            var candidateLevel = CandidateManager.instance.GetCandidateLevel();
            // Counting stops at the first unlock above the level, so the list is read as
            // ascending; for [2, 5, 9] at level 6 it counts 2 and 5, then breaks at 9.
            for (int i = 0; i < candidateLevelUnlocks.Count; i++) {
                if (candidateLevelUnlocks[i] <= candidateLevel) {
                    result++;
                } else {
                    break;
                }
            }
        }
        
        return result;
    }
    
    public int GetElectionsToNextTraitSlotUnlock() {
        var result = 0;
        var candidateLevelUnlocks = GetCandidateLevelUnlocks();
        if (candidateLevelUnlocks != null) {
            var candidateLevel = CandidateManager.instance.GetCandidateLevel();
            var nextCandidateLevelUnlock = 0;
            // Finds the first unlock above the current level; for [2, 5, 9] at level 6 that is 9,
            // giving 3. When no unlock is higher the last entry remains, so level 10 gives -1, and
            // an empty list leaves 0 and gives minus the level.
            for (int i = 0; i < candidateLevelUnlocks.Count; i++) {
                nextCandidateLevelUnlock = candidateLevelUnlocks[i];
                if (candidateLevelUnlocks[i] > candidateLevel) {
                    break;
                }
            }
            
            result = nextCandidateLevelUnlock - candidateLevel;
        }
                
        return result;
    }
    
    // delete selected traits.
    public void DeleteSelectedTraits() {
        // clear user traits.
        var user = UserManager.instance.GetUser();
        // Replacing the stored map means a later Initialize or Reset has no traits to restore; the
        // callback receives null for this cleared state.
        if (user != null) {
            user.traits = new Dictionary<string, int>();
        }
        
        ResetSelectedTraits();
        
        if (traitSelectedCallbacks != null) {
            traitSelectedCallbacks(null);
        }
    }
    
    // reset selected traits.
    public void ResetSelectedTraits() {
        selectedTraits.Clear();
        
        // remove all applied effects.
        foreach (var entry in appliedEffects) {
            if (entry.Value != null) {
                EffectManager.instance.RemoveEffect(entry.Value);
            }
        }
        
        appliedEffects.Clear();
    }
    
    // traits (user created at time).
    public Dictionary<string, int> GetTraits() {
        var result = (Dictionary<string, int>) null;
        var user = UserManager.instance.GetUser();
        if (user != null) {
            // The map is created on first use so callers can write into it; the returned
            // dictionary is the user's own, so writes land in user data. Without a user the result
            // is null.
            if (user.traits == null) {
                user.traits = new Dictionary<string, int>();
            }
            
            result = user.traits;    
        }
        
        return result;
    }
    
    private int GetTraitCreatedAt(string traitName) {
        var createdAt = 0;
        var traits = GetTraits();
        if (traits != null && traits.ContainsKey(traitName)) {
            createdAt = traits[traitName];
        }
        
        return createdAt;
    }
    
    public void SetTraitCreatedAt(string traitName, int createdAt) {
        var traits = GetTraits();
        if (traits != null) {
            // The indexer overwrites an earlier time for the same trait rather than failing.
            traits[traitName] = createdAt;
            
            SetDirty();
        }
    }

    // select a trait.
    public bool SelectTrait(TraitItemConfig traitConfig) {
        if (traitConfig == null) {
            Debug.LogError("trait config is null.");
            return false;
        }
        
        // Checks the runtime selectedTraits list, which holds only traits whose effects were
        // applied.
        if (selectedTraits.Contains(traitConfig.name)) {
            Debug.LogError("trait " + traitConfig.name + " already selected.");
            return false;
        }

        // Zero or fewer free slots, as when more traits are chosen than the candidate level
        // unlocks, refuses the selection.
        if (GetAvailableTraitSlots() <= 0) {
            Debug.LogError("no available trait slots.");
            return false;
        }

        // The created-at time and analytics event are recorded only when the effect applies, so
        // only then will Initialize restore this trait later.
        if (ApplyTrait(traitConfig)) {
            // tracking.
            var ae = new EconomyAnalyticsEvent() {
                type = "Trait",
                summary = traitConfig.name,
                context = "TraitDialog"
            };

            // set the created at time.
            SetTraitCreatedAt(traitConfig.name, TimeManager.instance.serverTime);
            
            // track purchase.
            AnalyticsHelper.TrackEvent(ae);
        }
        
        if (traitSelectedCallbacks != null) {
            traitSelectedCallbacks(traitConfig);
        }
        
        // save the user's selected trait state.
        SessionManager.instance.SaveUser();
        
        SetDirty();
        
        return true;
    }

    //
    // private
    //
    private bool ApplyTrait(string traitName) {
        // An unknown name yields a null config, which the overload below logs and rejects.
        var traitConfig = GetTraitItemConfig(traitName);
        return ApplyTrait(traitConfig);
    }
    
    private bool ApplyTrait(TraitItemConfig traitConfig) {
        var result = false;
        
        if (traitConfig == null) {
            Debug.LogError("trait config is null.");
            return result;
        }
        
        // The name joins selectedTraits only after the effect step succeeds, keeping the list in
        // the order traits were applied.
        if (ApplyTraitEffects(traitConfig)) {
            selectedTraits.Add(traitConfig.name);
            
            result = true;
        }
        
        return result;
    }
    
    private bool ApplyTraitEffects(TraitItemConfig traitConfig) {
        if (traitConfig == null) {
            Debug.LogError("trait config is null.");
            return false;
        }
        
        // An effect type is required; a trait without one is refused and never marked selected.
        if (string.IsNullOrEmpty(traitConfig.effectType)) {
            Debug.LogError("trait " + traitConfig.name + " does not have an effect.");
            return false;
        }

        // The token is the name with a Trait_ prefix, so a trait named Charisma passes
        // Trait_Charisma to EffectManager.
        var effectToken = "Trait_" + traitConfig.name;
        var effect = EffectManager.instance.ApplyEffect(traitConfig.effectType, traitConfig.effectOptions, effectToken);
        // A null effect is not stored, yet the trait still counts as applied because true is
        // returned below.
        if (effect != null) {
            appliedEffects.Add(traitConfig.name, effect);
        }
        
        return true;
    }
    
    private bool RemoveTraitEffects(string traitName) {
        var result = false;
        
        var effect = (BaseEffect) null;
        // Returns false when the trait has no stored entry; a stored null effect is removed from
        // the map without calling EffectManager.
        if (appliedEffects.TryGetValue(traitName, out effect)) {
            if (effect != null) {
                EffectManager.instance.RemoveEffect(effect);
            }
            
            appliedEffects.Remove(traitName);
            
            result = true;
        }
        
        return result;
    }

    public TraitItemConfig GetTraitItemConfig(string traitName) {
        if (traitItemConfigLookUp == null) {
            Debug.LogError("config map is null.");
            return null;
        }
        
        // Unknown names log a warning and return null instead of throwing from the indexer.
        if (!traitItemConfigLookUp.ContainsKey(traitName)) {
            Debug.LogWarning("config map does not contain " + traitName + ".");
            return null;
        }
        
        return traitItemConfigLookUp[traitName];
    }

    // available traits.
    public List<TraitItemConfig> GetAvailableTraitItemConfigs() {
        var result = new List<TraitItemConfig>();
        if (traitItemConfigs == null) {
            Debug.LogError("config is null.");
            return null;
        }
        
        foreach (var traitItemConfig in traitItemConfigs) {
            // Only null is checked here, so an empty effect type still passes this filter.
            if (traitItemConfig.effectType == null) {
                continue;
            }
            
            if (HasSelectedTrait(traitItemConfig.name)) {
                continue;
            }
            
            // Available traits have met prerequisites; the locked list below uses the same filters
            // with this test inverted, so the two lists split the unselected traits between them.
            if (!PrerequisiteHelper.CheckPrerequisites(traitItemConfig.prereqs)) {
                continue;
            }
            
            result.Add(traitItemConfig);
        }
        
        return result;
    }
    
    public List<TraitItemConfig> GetLockedTraitItemConfigs() {
        var result = new List<TraitItemConfig>();
        if (traitItemConfigs == null) {
            Debug.LogError("config is null.");
            return null;
        }
        
        foreach (var traitItemConfig in traitItemConfigs) {
            if (traitItemConfig.effectType == null) {
                continue;
            }
            
            if (HasSelectedTrait(traitItemConfig.name)) {
                continue;
            }

            if (PrerequisiteHelper.CheckPrerequisites(traitItemConfig.prereqs)) {
                continue;
            }
            
            result.Add(traitItemConfig);
        }
        
        return result;
    }

    // selected traits.
    public List<TraitItemConfig> GetSelectedTraitItemConfigs() {
        var result = new List<TraitItemConfig>();
        if (traitItemConfigs == null) {
            Debug.LogError("config is null.");
            return null;
        }

        // Follows selectedTraits order and skips names with no config or no effect type.
        foreach (var traitName in selectedTraits) {
            var traitItemConfig = GetTraitItemConfig(traitName);
            if (traitItemConfig != null && traitItemConfig.effectType != null) {
                result.Add(traitItemConfig);
            }
        }
        
        return result;
    }
    
    //
    // static
    //
    private static void _debug(string message) {
    }
}
