using Alvedex;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Converts prestige into endorsement points on a growing threshold scale and tracks which skill
/// levels are applied and what they cost. spentPoints is the sum of level costs for applied skills,
/// not a saved value.
/// </summary>
public class EndorsementManager : MonoBehaviourSingleton<EndorsementManager> {
	// events
	public delegate void EndorsementSkillConfigDelegate(EndorsementSkillConfig config);
	public event EndorsementSkillConfigDelegate skillUpdatedCallbacks;
	public event UnityAction pointsReclaimedCallbacks;

	// properties
	public bool initialized { get; private set; }
	public EndorsementConfig config { get; private set; }
	public List<EndorsementItemConfig> endorsementItemConfigs { get; private set; }
	public Dictionary<string, EndorsementItemConfig> endorsementItemConfigByName { get; private set; }
	public Dictionary<string, EndorsementItemConfig> endorsementItemConfigBySkillName { get; private set; }
	public Dictionary<string, int> appliedSkills { get; private set; }
	public Dictionary<string, EndorsementEffect> appliedEffects { get; private set; }
	public int totalPoints { get; private set; }
	public int spentPoints { get; private set; }
	/// <summary>
	/// ComputePotentialPoints never resets this. Only ComputeTotalPoints zeroes it, together with
	/// the threshold caches.
	/// </summary>
	public int potentialPoints { get; private set; }

	// members
	private const float UPDATE_INTERVAL = 1f;
	/// <summary>
	/// Both caches stay null until ComputeTotalPoints runs. After that, m_cachedRequiredPrestige is
	/// the cumulative prestige needed for the next point and m_cachedPrestigeRequiredForTier is the
	/// cost of the latest tier. ComputePotentialPoints keeps advancing both.
	/// </summary>
	private BigInteger m_cachedRequiredPrestige = null;
	private BigInteger m_cachedPrestigeRequiredForTier = null;
	/// <summary>
	/// Starts full so the first ready Update computes at once instead of waiting one interval.
	/// </summary>
	private float m_intervalTimer = UPDATE_INTERVAL;

	// constructors
	public EndorsementManager() {
		endorsementItemConfigs = new List<EndorsementItemConfig>();
		endorsementItemConfigByName = new Dictionary<string, EndorsementItemConfig>();
		endorsementItemConfigBySkillName = new Dictionary<string, EndorsementItemConfig>();
		appliedSkills = new Dictionary<string, int>();
		appliedEffects = new Dictionary<string, EndorsementEffect>();
	}

	// monobehavior functions
	private void Update() {
		if (initialized && GameManager.IsReady()) {
			// cache to update potential endorsement points
			m_intervalTimer += Time.deltaTime;
			if (m_intervalTimer >= UPDATE_INTERVAL) {
				ComputePotentialPoints();

				// clear it, no need to spam every frame...
				m_intervalTimer = 0f;
			}
		}
	}

	// managers
	public void SetDirty() {
		// this is an unused function to prevent API breaking changes. an update was necessary to fix a computation bug.
	}

	// manager intialization functions
	public IEnumerator PreInitialize() {
		// load config
		config = ConfigManager.instance.GetConfig<EndorsementConfig>("config", "endorsements");
		if (config == null) {
			// Stopping takes effect at the following yield, and only for coroutines started on
			// this component. The loop below reads config.endorsements.
			StopAllCoroutines();
			yield return null;
		}

		// clear all endorsement configs (useful for reinitialization)
		endorsementItemConfigs.Clear();
		endorsementItemConfigByName.Clear();
		endorsementItemConfigBySkillName.Clear();

		// preload and cache endorsement configs
		foreach (string configFileName in config.endorsements) {
			EndorsementItemConfig itemConfig = ConfigManager.instance.GetConfig<EndorsementItemConfig>("config/endorsements", configFileName);
			if (itemConfig == null) {
				Debug.LogError("unable to load endorsement item config file " + configFileName + ".");
				continue;
			}

			endorsementItemConfigs.Add(itemConfig);
			// Dictionary.Add throws on a duplicate key, so item config names must be unique.
			endorsementItemConfigByName.Add(itemConfig.name, itemConfig);

			// cache by skills within
			if (itemConfig.skills != null) {
				foreach (EndorsementSkillConfig skillConfig in itemConfig.skills) {
					// Skill names must be unique across all item configs, since each maps back to
					// exactly one item.
					endorsementItemConfigBySkillName.Add(skillConfig.name, itemConfig);
				}
			}
		}

		// mark as dirty to update values
		SetDirty();

		yield return null;
	}
	/// <summary>
	/// A second call only logs a warning. Reset clears the flag first so this can run again.
	/// </summary>
	public IEnumerator Initialize() {
		if (!initialized) {
			// compute endorsement points
			ComputeTotalPoints();

			// ensures that there will not be side effects to the currently selected character alignment (plus this is more performant)
			ApplyEndorsementSkillsFromUserModel();

			// set flag indicating that we have finished intializing
			initialized = true;

			// mark as dirty to update values
			SetDirty();

			yield return null;
		}
		else {
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
	}
	public IEnumerator Reset() {
		initialized = false;

		// Passing false keeps saved levels in the user model so Initialize reapplies them. Effects
		// are removed and spentPoints zeroed first because applying requires an empty applied
		// state.
		ResetAppliedEndorsementSkills(false);

		yield return StartCoroutine(Initialize());
	}

	// IsFeatureEnabled function
	public bool IsFeatureEnabled() {
		return (
			// enabled once manager has initialized, user is endorsing and has at least one alignment
			initialized && totalPoints > 0 && CandidateManager.instance.HasAnyAlignment()
		);
	}

	// other functions
	public void OnRetire() {
		// manually add potential points before leaving this scene to reclaim
		EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent() {
			type = "Endorsement",
			summary = "prestige", // gained from retiring
			context = "MoreDialog_Retire"
		};

		// artifically alter total points to catch the potential points that are about to be gathered
		totalPoints += potentialPoints;

		// TrackEvent runs while totalPoints includes the pending potential points. The subtraction
		// after it restores the real value, so both must stay around this call.
		AnalyticsHelper.TrackEvent(analyticsEvent);

		// reset
		totalPoints -= potentialPoints;
	}
	public int GetAvailablePoints() {
		// Can be negative. Saved levels are reapplied without a points check, so spentPoints may
		// exceed a totalPoints computed from less prestige.
		return (totalPoints - spentPoints);
	}
	/// <summary>
	/// False while config has not loaded.
	/// </summary>
	public bool ArePointsMaxedOut() {
		// total points meet or exceed the config's meximum
		if (config != null && totalPoints >= config.pointsMax) {
			return true;
		}

		// false when either of these conditions fail
		return false;
	}
	/// <summary>
	/// Clears applied skills from the saved model, zeroes spentPoints, counts the reclaim in a
	/// saved stat, sends analytics, then fires pointsReclaimedCallbacks.
	/// </summary>
	public void ReclaimPoints() {
		// setup the event but do not fire until it actually gets dispatched
		EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent() {
			type = "Endorsement",
			summary = "reclaim",
			context = "EndorsementDialog"
		};

		// remove all endorsement skills to get an accurate spent and available point count
		ResetAppliedEndorsementSkills(true);

		// record stat in user profile then save after analytic event is sent
		UserManager.instance.ModifySavedStat("endorsement_reclaims", 1);

		AnalyticsHelper.TrackEvent(analyticsEvent);

		// fire callback
		if (pointsReclaimedCallbacks != null) {
			pointsReclaimedCallbacks();
		}
	}

	// endorsement helper functions
	private Dictionary<string, int> GetEndorsementSkills() {
		// Returns the user model's own dictionary, created on first use, so writes to it change
		// saved data. Null when no user is loaded.
		Dictionary<string, int> endorsements = null;
		UserModel user = UserManager.instance.GetUser();
		if (user != null) {
			// create dictionary if it does not exist
			if (user.endorsements == null) {
				user.endorsements = new Dictionary<string, int>();
			}

			endorsements = user.endorsements;
		}

		return endorsements;
	}
	public int GetEndorsementAmount(string endorsementName) {
		EndorsementItemConfig endorsementConfig = GetEndorsementItemConfig(endorsementName);
		return GetEndorsementAmount(endorsementConfig);
	}
	public int GetEndorsementAmount(EndorsementItemConfig endorsementConfig) {
		int endorsementAmount = 0;
		if (endorsementConfig != null && endorsementConfig.skills != null) {
			// sum all skill levels
			foreach (EndorsementSkillConfig skillConfig in endorsementConfig.skills) {
				// Sums saved levels, not applied ones. An unknown endorsement name gives 0.
				endorsementAmount += GetEndorsementSkillLevel(skillConfig.name);
			}
		}

		return endorsementAmount;
	}

	public int GetAllEndorsementAmounts() {
		int totalAmount = 0;

		// Only items of the current alignment count. Without an alignment the total is 0.
		if (CandidateManager.instance.HasAnyAlignment()) {
			string candidateAlignment = CandidateManager.instance.GetAlignment();

			List<EndorsementItemConfig> endorsementItemConfigs = GetEndorsementItemConfigsByAlignment(candidateAlignment);
			if (endorsementItemConfigs != null) {
				foreach (EndorsementItemConfig itemConfig in endorsementItemConfigs) {
					totalAmount += GetEndorsementAmount(itemConfig);
				}
			}
		}

		return totalAmount;
	}
	public int GetEndorsementSkillLevel(string skillName) {
		int endorsementSkillLevel = 0;
		Dictionary<string, int> endorsements = GetEndorsementSkills();

		// get skill level if applicable
		if (endorsements != null && endorsements.ContainsKey(skillName)) {
			// Reads the saved level from the user model. It is 0 with no user or when the skill
			// was never bought.
			endorsementSkillLevel = endorsements[skillName];
		}

		return endorsementSkillLevel;
	}
	public bool CanSkillUpEndorsementSkill(EndorsementSkillConfig skillConfig) {
		if (skillConfig != null) {
			// Null prereqs count as met here.
			if (skillConfig.prereqs == null || PrerequisiteHelper.CheckPrerequisites(skillConfig.prereqs)) {
				// only upgrade if below max level
				int currentLevel = GetEndorsementSkillLevel(skillConfig.name);
				// levels.Count is the max level, and levels[i] is the cost of going from level i
				// to i+1. Example: with levels [1, 2, 4], level 1 needs 2 more points, and level 3
				// is maxed.
				if (currentLevel < skillConfig.levels.Count) {
					// levels require a set number of prestige points to acquire
					int availablePoints = GetAvailablePoints();
					int requiredPoints = skillConfig.levels[currentLevel];
					if (availablePoints >= requiredPoints) {
						return true;
					}
				}
			}
		}

		return false;
	}
	public bool CanSkillUpEndorsement(EndorsementItemConfig endorsementConfig) {
		if (endorsementConfig != null && endorsementConfig.skills != null) {
			foreach (EndorsementSkillConfig skillConfig in endorsementConfig.skills) {
				if (CanSkillUpEndorsementSkill(skillConfig)) {
					return true;
				}
			}
		}

		return false;
	}

	public bool CanSkillUpAnyEndorsement() {
		if (CandidateManager.instance.HasAnyAlignment()) {
			string candidateAlignment = CandidateManager.instance.GetAlignment();

			List<EndorsementItemConfig> endorsementItemConfigs = GetEndorsementItemConfigsByAlignment(candidateAlignment);
			if (endorsementItemConfigs != null) {
				foreach (EndorsementItemConfig itemConfig in endorsementItemConfigs) {
					if (CanSkillUpEndorsement(itemConfig)) {
						return true;
					}
				}
			}
		}

		return false;
	}

	private void ResetAppliedEndorsementSkills(bool resetUserModel) {
		if (resetUserModel) {
			// clear endorsements saved in user model
			Dictionary<string, int> endorsements = GetEndorsementSkills();
			if (endorsements != null) {
				// Only keys in appliedSkills are removed, so levels saved for another alignment
				// survive.
				foreach (KeyValuePair<string, int> kvp in appliedSkills) {
					endorsements.Remove(kvp.Key);

					// save user (optional?)
					SessionManager.instance.SaveUser();
				}
			}
		}

		// clear all applied endorsements without altering the user's spent points
		appliedSkills.Clear();

		// remove all currently applied effects to restore base values for next apply
		foreach (KeyValuePair<string, EndorsementEffect> kvp in appliedEffects) {
			if (kvp.Value != null) {
				// Each effect is removed before the dictionary clears so base values are restored.
				kvp.Value.Remove();
			}
		}
		appliedEffects.Clear();

		// clear spent points
		spentPoints = 0;

		// mark as dirty to update values
		SetDirty();
	}
	/// <summary>
	/// Rebuilds applied effects and spentPoints from saved levels. Requires an empty applied state.
	/// Skips unknown skills, missing skill configs and items of another alignment. No points check
	/// is made.
	/// </summary>
	public void ApplyEndorsementSkillsFromUserModel() {
		// cannot apply if this has already taken place
		if (appliedSkills.Count > 0 || appliedEffects.Count > 0) {
			Debug.LogError("Unable to apply endorsement skills from user model, applied endorsements is not empty.");
			return;
		}

		// cannot apply effects if the user has not selected a character alignment
		if (!CandidateManager.instance.HasAnyAlignment()) {
			// silently fail
			return;
		}

		// apply after the manager has loaded the user
		Dictionary<string, int> endorsements = GetEndorsementSkills();
		if (endorsements != null) {
			string candidateAlignment = CandidateManager.instance.GetAlignment();

			// use the append method with saved levels
			foreach (KeyValuePair<string, int> kvp in endorsements) {
				string skillName = kvp.Key;
				int skillLevel = kvp.Value;

				EndorsementItemConfig endorsementConfig = GetEndorsementItemConfigBySkill(skillName);
				if (endorsementConfig == null) {
					continue;
				}

				// silently skip if alignments are mismatched
				if (endorsementConfig.alignment != candidateAlignment) {
					continue;
				}

				EndorsementSkillConfig skillConfig = endorsementConfig.GetSkillConfig(skillName);
				if (skillConfig == null) {
					continue;
				}

				// apply skill (if possible)
				ApplyEndorsementSkill(endorsementConfig, skillConfig, skillLevel);
			}
		}
	}

	// skillUpEndorsement is intended to manage points available while performing the side effects (apply)
	public bool SkillUpEndorsementSkill(EndorsementSkillConfig skillConfig) {
		// Order is validate, apply (which adds to spentPoints), then save the new level. Returns
		// true only when the level was saved. With no user loaded the effect applies and points
		// are counted but nothing is saved. skillUpdatedCallbacks fires on every path that reaches
		// the apply step, success or not.
		if (skillConfig == null) {
			Debug.LogError("skill config is null.");
			return false;
		}

		// ensure prereqs are met (can use helper function in this case. but maybe a mgr function would be more appropriate)
		if (!PrerequisiteHelper.CheckPrerequisites(skillConfig.prereqs)) {
			Debug.LogError("skill prereqs for " + skillConfig.name + " are not met.");
			return false;
		}

		// max level check
		int maxSkillLevel = skillConfig.levels.Count;
		int currentSkillLevel = GetEndorsementSkillLevel(skillConfig.name);
		int desiredSkillLevel = currentSkillLevel + 1;
		if (desiredSkillLevel > maxSkillLevel) {
			Debug.LogError("desired skill level " + desiredSkillLevel + " is higher than max skill level " + maxSkillLevel + ".");
			return false;
		}

		// levels require a set number of prestige points to acquire
		int requiredPoints = skillConfig.levels[currentSkillLevel];
		int availablePoints = GetAvailablePoints();
		if (availablePoints < requiredPoints) {
			Debug.LogError("skill requires " + requiredPoints + " points, but only " + availablePoints + " points are available.");
			return false;
		}

		// perform side effects and record points spent
		EndorsementItemConfig endorsementConfig = GetEndorsementItemConfigBySkill(skillConfig.name);
		if (endorsementConfig == null) {
			// this should never occur, but could happen on mismatched names
			Debug.LogError("endorsement config is null.");
			return false;
		}

		// assemble the analytic event but defer sending until transaction is proven to have succeeded
		EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent() {
			type = "Endorsement",
			summary = "spend-" + endorsementConfig.name + "-" + skillConfig.name + "-" + desiredSkillLevel + "-" + maxSkillLevel,
			context = "EndorsementDialog"
		};

		// apply the skill and save if applied (updates applied and spent point trackers)
		bool successfulSkillUp = false;
		// Applying before saving means a failed apply leaves the saved level unchanged.
		if (ApplyEndorsementSkill(endorsementConfig, skillConfig, desiredSkillLevel)) {
			Dictionary<string, int> endorsements = GetEndorsementSkills();
			if (endorsements != null) {
				// skill up level saves to user model
				endorsements[skillConfig.name] = desiredSkillLevel;

				// save user; explicitly save here; DO NOT allow suppressed saves
				SessionManager.instance.SaveUser();

				// indicate we've skilled up
				successfulSkillUp = true;
			}

			// send analytic event
			AnalyticsHelper.TrackEvent(analyticsEvent);
		}

		// notify any UI that may depend on this
		if (skillUpdatedCallbacks != null) {
			skillUpdatedCallbacks(skillConfig);
		}

		// mark as dirty to update values
		SetDirty();

		return successfulSkillUp;
	}
	/// <summary>
	/// skillLevel is an absolute target level, not an increment. It is clamped to [1,
	/// levels.Count], and levels at or below zero are rejected.
	/// </summary>
	private bool ApplyEndorsementSkill(EndorsementItemConfig endorsementConfig, EndorsementSkillConfig skillConfig, int skillLevel) {
		if (endorsementConfig == null) {
			Debug.LogError("endorsement config is null.");
			return false;
		}

		if (skillConfig == null) {
			Debug.LogError("skill config is null.");
			return false;
		}

		// ensure seat names are match
		if (!endorsementConfig.skills.Contains(skillConfig)) {
			Debug.LogError("endorsement config " + endorsementConfig.name + " does not contain skill " + skillConfig.name + ".");
			return false;
		}

		// ensure skills have an effect
		if (string.IsNullOrEmpty(skillConfig.effectType)) {
			Debug.LogError("skill " + skillConfig.name + " does not have an effect.");
			return false;
		}

		// if level is invalid, exit early
		if (skillLevel <= 0) {
			return false;
		}

		// cache values
		int maxSkillLevel = skillConfig.levels.Count;
		int currentLevel = (appliedSkills.ContainsKey(skillConfig.name) ? appliedSkills[skillConfig.name] : 0);
		int desiredLevel = Mathf.Clamp(skillLevel, 1, maxSkillLevel);

		// track the spend amount; aggregate the sum of the required levels to desired level
		for (int index = currentLevel; index < desiredLevel; index++) {
			// Example: levels [1, 2, 4], applied level 1, target 3 adds 2 + 4 = 6. A target at or
			// below the applied level adds nothing and refunds nothing.
			spentPoints += skillConfig.levels[index];
		}

		// remove existing effect if any (this will properly handle removal if re-applying due to a skill up)
		if (appliedEffects.ContainsKey(skillConfig.name)) {
			// The old effect is removed before the new one applies, so at most one effect per
			// skill is active.
			EndorsementEffect currentEffect = appliedEffects[skillConfig.name];
			currentEffect.Remove();
			appliedEffects.Remove(skillConfig.name);
		}

		// create effect from candidate state action
		string stateActionName = "Endorse_" + skillConfig.name;
		EndorsementEffect endorsementEffect = EndorsementEffect.CreateEffect(skillConfig.effectType, skillConfig.effectOptions, stateActionName, desiredLevel, maxSkillLevel);

		// apply new effect at the proper level
		endorsementEffect.Apply();

		// cache endorsement for later removal
		appliedEffects[skillConfig.name] = endorsementEffect;

		// track applied skill level so we can clear properly later
		appliedSkills[skillConfig.name] = desiredLevel;

		return true;
	}
	/// <summary>
	/// Point n is earned when prestige reaches the n-th cumulative threshold. The first costs
	/// pointsBase, and each later tier costs the previous tier times pointsGrowth /
	/// GetDefaultGameStatDenominator. Example with base 100 and a growth ratio of 2: thresholds are
	/// 100, 300, 700, 1500, and prestige 300 gives 2 points, leaving the next threshold at 700.
	/// </summary>
	public void ComputeTotalPoints() {
		if (config == null) {
			// silently handle error
			Debug.LogError("Unable to compute total points, config is null.");
			return;
		}

		totalPoints = 0;
		potentialPoints = 0;
		m_cachedRequiredPrestige = config.pointsBase.Clone();
		m_cachedPrestigeRequiredForTier = config.pointsBase.Clone();

		// iterate until we have enough prestige for the next point
		BigInteger prestige = ResourceManager.instance.GetResource("Prestige");
		while (prestige >= m_cachedRequiredPrestige) {
			totalPoints++;
			// The pointsMax break bounds the loop even if a tier cost stops growing. When it hits,
			// the caches are not advanced past the last earned point.
			if (totalPoints >= config.pointsMax) {
				break;
			}

			// line item by line item reworking of the prestige to tier relationship
			// pointsBase and pointsGrowth should force the total points to be achievable 

			// create a new cache for the prestige required for the next tier (exponential scaling)
			m_cachedPrestigeRequiredForTier = m_cachedPrestigeRequiredForTier * config.pointsGrowth / GameManager.GetDefaultGameStatDenominator();

			// update this value for the next iterator using the updated cache
			m_cachedRequiredPrestige += m_cachedPrestigeRequiredForTier;
		}
	}
	/// <summary>
	/// Continues from the caches left by ComputeTotalPoints and adds banked prestige. Because the
	/// caches advance and potentialPoints is not reset, each call adds only newly crossed
	/// thresholds. Example continuing above: a bank of 450 makes 750 available, which crosses 700
	/// once, so potentialPoints becomes 1 and the next threshold is 1500.
	/// </summary>
	public void ComputePotentialPoints() {
		if (config == null) {
			// silently handle error
			Debug.LogError("Unable to compute potential points, config is null.");
			return;
		}

		// in case the function was called too early
		if (m_cachedRequiredPrestige == null || m_cachedPrestigeRequiredForTier == null) {
			return;
		}

		// same as computation above, but uses the banking system to account for future points
		if (totalPoints >= config.pointsMax) {
			return;
		}

		BigInteger prestige = ResourceManager.instance.GetResource("Prestige");
		BigInteger bankedPrestige = RetirementManager.instance.GetPrestigeInBank();
		BigInteger availablePrestige = prestige + bankedPrestige;
		while (availablePrestige >= m_cachedRequiredPrestige) {
			potentialPoints++;
			if (totalPoints + potentialPoints >= config.pointsMax) {
				break;
			}

			// create a new cache for the prestige required for the next tier (exponential scaling)
			m_cachedPrestigeRequiredForTier = m_cachedPrestigeRequiredForTier * config.pointsGrowth / GameManager.GetDefaultGameStatDenominator();

			// update this value for the next iterator using the updated cache
			m_cachedRequiredPrestige += m_cachedPrestigeRequiredForTier;
		}
	}
	public EndorsementItemConfig GetEndorsementItemConfig(string endorsementName) {
		if (endorsementItemConfigByName == null) {
			// silently handle error
			Debug.LogError("config by name is null.");
			return null;
		}

		// endorsementName must not be null, because Dictionary.ContainsKey throws on null. Unknown
		// names give null with a warning.
		if (!endorsementItemConfigByName.ContainsKey(endorsementName)) {
			// silently handle error
			Debug.LogWarning("config by name does not contain " + endorsementName + ".");
			return null;
		}

		return endorsementItemConfigByName[endorsementName];
	}
	public EndorsementItemConfig GetEndorsementItemConfigBySkill(string skillName) {
		if (endorsementItemConfigBySkillName == null) {
			// silently handle error
			Debug.LogError("config by skill name is null.");
			return null;
		}

		if (!endorsementItemConfigBySkillName.ContainsKey(skillName)) {
			// silently handle error
			Debug.LogWarning("config by skill does not contain " + skillName + ".");
			return null;
		}

		return endorsementItemConfigBySkillName[skillName];
	}
	public List<EndorsementItemConfig> GetEndorsementItemConfigsByAlignment(string targetAlignment) {
		// iterate through all current servers collecting only ones that match the assignment constraints
		List<EndorsementItemConfig> itemConfigs = new List<EndorsementItemConfig>();
		// Returns a new list that is empty when nothing matches and never null.
		foreach (EndorsementItemConfig itemConfig in endorsementItemConfigs) {
			if (itemConfig.alignment == targetAlignment) {
				itemConfigs.Add(itemConfig);
			}
		}

		return itemConfigs;
	}

	// other helpers
	private static void _debug(string message) {
		// disable debug output
	}
}
