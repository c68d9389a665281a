/*
 * Holds one trophy's tiered objectives and rewards from config, with tier counters read from
 * TrophyManager. Tier i uses objectives[i] and rewards[i]. currTier counts reached tiers and
 * claimedTier counts rewarded ones. UpdateProgress evaluates the current objective and advances
 * currTier when it is met. ClaimRewards applies rewards from claimedTier up to currTier. The
 * remaining getters derive completion, amounts and text from those counters.
 */
using UnityEngine;
using System.Collections.Generic;
using Alvedex;

public class TrophyEntry
{
	/// <summary>
	/// The constructor only logs problems in the config and keeps null lists or entries as given.
	/// With a null config it returns early, leaving every property null.
	/// </summary>
	public TrophyEntry (TrophyItemConfig config)
	{
		if (config == null)
		{
			Debug.LogError ("TrophyEntry: config is null or empty.");

			return;
		}

		name = config.name;

		objectives = config.objectives;

		if (objectives == null)
		{
			Debug.LogError ("TrophyEntry: no objectives for " + name + ".");
		}
		else
		{
			foreach (Dictionary<string, object> objective in objectives)
			{
				if (objective == null)
				{
					Debug.LogError ("TrophyEntry: " + name + " has an empty objective.");
				}
			}
		}

		rewards = config.rewards;

		if (rewards == null)
		{
			Debug.LogError ("TrophyEntry: no rewards for " + name + ".");
		}
		else
		{
			foreach (RewardConfig reward in rewards)
			{
				if (reward == null)
				{
					Debug.LogError ("TrophyEntry: " + name + " has an empty reward.");
				}
			}
		}

		if (objectives != null && rewards != null && objectives.Count != rewards.Count)
		{
			Debug.LogError ("TrophyEntry: objective and reward mismatch in " + name + ". " + objectives.Count + " objectives vs. " + rewards.Count + " rewards.");
		}

		// The trophy reads 0 of 1 until Initialize or UpdateProgress evaluates an objective.
		progress = new BigInteger (0);
		required = new BigInteger (1);
	}

	public string name {get; private set;}
	public List<Dictionary<string, object>> objectives {get; private set;}
	public List<RewardConfig> rewards {get; private set;}

	public BigInteger progress {get; private set;}
	public BigInteger required {get; private set;}

	public void Initialize()
	{
		if (objectives != null)
		{
			int currTier = GetCurrentTier ();
			// Once every tier is reached, currTier equals the count, so it is clamped to show the
			// last objective. With 3 objectives and currTier 3, objectives[2] is used.
			if (currTier >= objectives.Count)
			{
				currTier = objectives.Count - 1;
			}

			Dictionary<string, object> objective = objectives [currTier];

			ObjectiveResult result = ObjectiveHelper.EvaluateObjective (objective);

			if (result != null)
			{
				progress = result.haveAmount;
				required = result.requiredAmount;
			}
		}
	}

	public bool UpdateProgress ()
	{
		bool unclaimed = false;

		if (IsCompleted ())
		{
			// Nothing to process if completed.

			return unclaimed;
		}

		int currTier = GetCurrentTier ();

		Dictionary<string, object> objective = GetObjective (currTier);

		if (objective != null)
		{
			ObjectiveResult result = ObjectiveHelper.EvaluateObjective (objective);

			if (result != null)
			{
				progress = result.haveAmount;
				required = result.requiredAmount;

				// Each call advances at most one tier; the next tier's objective is evaluated on a
				// later call. Only this lookup passes true to GetTrophy.
				if (progress >= required)
				{
					TrophyModel trophyData = TrophyManager.instance.GetTrophy(name, true);

					if (trophyData != null)
					{
						++trophyData.currTier;

						unclaimed = true;
					}
				}
			}
		}

		return unclaimed;
	}

	public bool ClaimRewards ()
	{
		bool claimed = false;

		TrophyModel trophyData = TrophyManager.instance.GetTrophy (name, false);

		int currTier = GetCurrentTier ();
		int claimedTier = GetClaimedTier ();

		if (trophyData != null && claimedTier < currTier)
		{
			// With claimedTier 1 and currTier 3, this applies rewards[1] and rewards[2], then sets
			// claimedTier to 3. Missing rewards are skipped, but their tiers still count as
			// claimed.
			for (int i = claimedTier; i < currTier; ++i)
			{
				RewardConfig reward = GetReward (i);

				if (reward != null)
				{
					RewardHelper.ApplyReward (reward);
				}
			}

			trophyData.claimedTier = currTier;

			claimed = true;
		}

		return claimed;
	}

	public bool IsCompleted ()
	{
		bool completed = false;

		if (objectives != null)
		{
			int currTier = GetCurrentTier ();

			// With no objectives, the trophy never reports completed.
			completed = currTier >= objectives.Count;
		}

		return completed;
	}

	public bool HasUnclaimedRewards ()
	{
		return GetCurrentTier () > GetClaimedTier ();
	}

	public int GetCurrentTier ()
	{
		int currTier = 0;

		// With no saved trophy data, both tiers read as 0.
		TrophyModel trophyData = TrophyManager.instance.GetTrophy (name, false);
		if (trophyData != null)
		{
			currTier = trophyData.currTier;
		}

		return currTier;
	}

	public int GetClaimedTier ()
	{
		int claimedTier = 0;

		TrophyModel trophyData = TrophyManager.instance.GetTrophy (name, false);
		if (trophyData != null)
		{
			claimedTier = trophyData.claimedTier;
		}

		return claimedTier;
	}

	public int GetMaxTier ()
	{
		int maxTier = 0;
		if(objectives != null)
		{
			maxTier = objectives.Count;
		}

		return maxTier;
	}

	Dictionary<string, object> GetObjective (int tier)
	{
		Dictionary<string, object> objective = null;

		if (objectives != null)
		{
			// Tiers at or past the end give null.
			if (tier < objectives.Count)
			{
				objective = objectives [tier];
			}
		}

		return objective;
	}

	RewardConfig GetReward (int tier)
	{
		RewardConfig reward = null;

		if (rewards != null)
		{
			if (tier < rewards.Count)
			{
				reward = rewards [tier];
			}
		}

		return reward;
	}

	public BigInteger GetUnclaimedRewardAmount ()
	{
		BigInteger rewardAmount = new BigInteger (0);

		int currTier = GetCurrentTier ();
		int claimedTier = GetClaimedTier ();

		// This uses the same tier range as ClaimRewards, summed without applying anything.
		for (int i = claimedTier; i < currTier; ++i)
		{
			RewardConfig reward = GetReward (i);

			if (reward != null)
			{
				rewardAmount += RewardHelper.GetResourceRewardAmount (reward);
			}
		}

		return rewardAmount;
	}

	public BigInteger GetCurrentTierRewardAmount ()
	{
        // This stays null when there is no reward for the current tier, as after the last tier is
        // reached.
        BigInteger rewardAmount = null;

		int currTier = GetCurrentTier ();

		RewardConfig reward = GetReward (currTier);

		if (reward != null)
		{
			rewardAmount = RewardHelper.GetResourceRewardAmount (reward);
		}

		return rewardAmount;
	}

	public string GetLocalizedTitle ()
	{
		// Titles are numbered from 1 for the next tier to earn, capped at the last. With 3 tiers
		// and currTier 3, the key ends in _3.
		int tier = GetCurrentTier () + 1;

		int max_tier = GetMaxTier ();

		if (tier > max_tier)
		{
			tier = max_tier;
		}

		string key = "trophy_title_" + name + "_" + tier;

		return LocalizationManager.instance.GetText (key);
	}

	public string GetLocalizedDescription ()
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		// required holds the amount from the last evaluation, abbreviated for display.
		args.Add ("count", BigIntegerUtil.Abbreviate (required, 3, true));

		string key = "trophy_desc_" + name;

		return LocalizationManager.instance.GetText (key, args);
	}
}
