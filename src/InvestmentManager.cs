using System.Collections;
using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using BigInteger = Alvedex.BigInteger;

// Handles investment-related activities.
public class InvestmentManager : MonoBehaviourSingleton<InvestmentManager>
{
#region Properties
	
	// Whether the manager has initialized.
	public bool initialized { get; private set; }

	// Main config file containing a list of investment configurations.
	public InvestmentsConfig config { get; private set; }

	// Keeps track of investment configs based on the name as the key.
	public Dictionary<string, InvestmentItemConfig> investmentConfigsByName { get; private set; }

	// Dictionary of investment time modifiers.
	public Dictionary<string, List<InvestmentTimeModifier>> investmentTimeModifiers { get; private set; }

	// Coefficient multipliers for determining the cost of investments.
	public List<BigInteger> costCoefficients { get; private set; } = null;

	// Multiplier for investment cost.
	public float investmentCostMultiplier { get; private set; }

	// The max amount of any given investment the player can buy.
	public int maxInvestmentAmount { get; private set; }
#endregion

#region Delegates/Events

	/// <summary>
	/// amount is the count bought in this one purchase, not the new total owned.
	/// </summary>
	public delegate void InvestmentPurchasedDelegate(InvestmentItemConfig entry, int amount);

#endregion

#region Events
	
	// Called when an investment is purchased.
	public event InvestmentPurchasedDelegate investmentPurchasedCallbacks;

#endregion

#region Classes

	// Wrapper for time modifiers applied to investments.
	public class InvestmentTimeModifier
	{
		public string id;
		/// <summary>
		/// A signed percent added to the interval: -50 halves it, +100 doubles it.
		/// </summary>
		public float timePercent;
	}

#endregion

#region Constructors

	/// <summary>
	/// Both dictionaries exist before PreInitialize fills them, so lookups made before config loads
	/// find nothing instead of hitting null.
	/// </summary>
	public InvestmentManager()
	{
		investmentConfigsByName = new Dictionary<string, InvestmentItemConfig>();
		investmentTimeModifiers = new Dictionary<string, List<InvestmentTimeModifier>>();
	}

#endregion

#region Coroutines

	public void SetDirty()
	{
	}

	// Pre-event registration setup.
	public IEnumerator PreInitialize()
	{
		// The investment list must be loaded before any other call here; GetAllInvestmentNames and
		// the modifier methods read only what this fills in.
		config = ConfigManager.instance.GetConfig<InvestmentsConfig>("config", "investments");
		if (config == null)
		{
			StopAllCoroutines();
			
			yield return null;
		}

		foreach (InvestmentItemConfig investmentConfig in config.investments)
		{
			// Add throws on a repeated investment name, so names in the investments config must be
			// unique.
			investmentConfigsByName.Add(investmentConfig.name, investmentConfig);
			investmentTimeModifiers.Add(investmentConfig.name, new List<InvestmentTimeModifier>());

			if (investmentConfig.ranks == null)
			{
				Debug.LogError("InvestmentEntry: no ranks defined for " + investmentConfig.name + ".");
			}
			else
			{
				int prevRequiredAmount = 0;
				foreach (InvestmentRankConfig rankConfig in investmentConfig.ranks)
				{
					if (rankConfig == null)
					{
						Debug.LogError("InvestmentEntry: " + investmentConfig.name + " has an empty rank.");
					}
					else
					{
						// Ranks must be listed with strictly increasing requiredAmount; this only
						// logs when they are not, and GetCurrentRank's early break depends on that
						// order.
						if (prevRequiredAmount >= rankConfig.requiredAmount)
						{
							Debug.LogError("InvestmentEntry: " + investmentConfig.name + " has a previous required amount (" + prevRequiredAmount + ") larger the the current required amount (" + rankConfig.requiredAmount + ").");
						}
						prevRequiredAmount = rankConfig.requiredAmount;
					}
				}
			}
		}

		yield return null;

		investmentCostMultiplier = config.investmentCostMultiplier;
		maxInvestmentAmount = config.maxInvestmentAmount;

		// cost coefficients can get huge, so we split the data into multiple files and load them async to reduce the risk of freezing games due to long parse times
		string baseFileName = config.investmentCostCoefficientsFileName;
		// For example, a maximum of 2,500 coefficients at 1,000 per file gives 3 files, loaded as
		// base_01, base_02, base_03 from the "config/base" folder.
		int numFiles = Mathf.CeilToInt((float)config.investmentCostCoefficientsMax / (float)config.investmentCostCoefficientsPerFile);
		if (numFiles > 1) {
			costCoefficients = new List<BigInteger>();
			for (int i = 1; i <= numFiles; i++) {
				string fileNumber = i.ToString("D2");
				string fileName = baseFileName + "_" + fileNumber;
				// A file that fails to load leaves its slots null, so later coefficients keep their
				// tiers; GetCostCoefficient builds the null ones.
				List<BigInteger> batch = ConfigManager.instance.GetConfig<List<BigInteger>>("config/"+baseFileName, fileName);
				if (batch != null)
				{
					costCoefficients.AddRange(batch);
				}
				else
				{
					Debug.LogError($"unable to load cost coefficient config file {fileName}");
					costCoefficients.AddRange(new BigInteger[config.investmentCostCoefficientsPerFile]);
				}

				// One frame is given up per file so a long load is spread across frames.
				yield return null;
			}
		} else {
			costCoefficients = ConfigManager.instance.GetConfig<List<BigInteger>>("config", baseFileName);
		}

		if (costCoefficients == null)
		{
			Debug.LogError("unable to load cost coefficients.");
		}

		SetDirty();

		yield return null;
	}
	
	// Initializes variables.
	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			initialized = true;
			
			SetDirty();

			yield return null;
		}
		else
		{
			Debug.LogWarning("already initialized");
		}
	}

	// Completely resets the manager to the initial stage.
	public IEnumerator Reset()
	{
		initialized = false;

		yield return StartCoroutine(Initialize());
	}

#endregion

#region Internal
	
	private static void _debug( string message)
	{
	}

#endregion

#region Public Functions
	
	// Returns the entry for the specified investment.
	public InvestmentItemConfig GetInvestmentConfig(string investmentName)
	{
		InvestmentItemConfig entry = null;

		if (investmentConfigsByName != null)
		{
			if (!investmentConfigsByName.TryGetValue(investmentName, out entry))
			{
				Debug.LogError("Cannot find investment config for " + investmentName + ".");
			}
		}
		else
		{
			Debug.LogError("InvestmentManager configs are null.");
		}

		return entry;
	}

	// Gets the dictionary of investments.
	public Dictionary<string, InvestmentModel> GetInvestments()
	{
		Dictionary<string, InvestmentModel> investments = null;

		UserModel user = UserManager.instance.GetUser();
		if (user != null)
		{
			if (user.investments == null)
			{
				user.investments = new Dictionary<string, InvestmentModel>();
			}
			investments = user.investments;
		}

		return investments;
	}

	// Gets the investment entry with for the specified investment.
	public InvestmentModel GetInvestment(string investmentName, bool createIfEmpty = false)
	{
		InvestmentModel investment = null;

		Dictionary<string, InvestmentModel> investments = GetInvestments();
		if (investments != null)
		{
			// A stored null entry counts as missing and is replaced only when createIfEmpty is
			// set.
			if (!investments.TryGetValue(investmentName, out investment) || (investment == null))
			{
				if (createIfEmpty)
				{
					investment = new InvestmentModel();
					investments[investmentName] = investment;
				}
			}
		}

		return investment;
	}

	// Returns the amount of a given investment type owned.
	public int GetInvestmentAmount(string investmentName)
	{
		int amount = 0;

		InvestmentModel investment = GetInvestment(investmentName);
		if (investment != null)
		{
			amount = investment.amount;
		}

		return amount;
	}

	// Modifies the amount of the specified investment.
	public void SetInvestmentAmount(string investmentName, int amount)
	{
		// Setting zero or less never creates an entry; it only changes one that already exists.
		InvestmentModel investment = GetInvestment(investmentName, amount > 0);
		if (investment != null)
		{
			investment.amount = amount;
		}
	}

	// Modifies the amount of the specified investment.
	public int ModifyInvestmentAmount(string investmentName, int delta)
	{
		int amount = 0;

		// Always creates the entry; nothing stops the amount from going below zero on a negative
		// delta.
		InvestmentModel investment = GetInvestment(investmentName, true);
		if (investment != null)
		{
			investment.amount += delta;
			amount = investment.amount;
		}

		return amount;
	}
	
	// Returns the production time for the specified investment type.
	public float GetInvestmentProductionTime(string investmentName)
	{
		float productionTime = 0.0f;

		InvestmentModel investment = GetInvestment(investmentName);
		if (investment != null)
		{
			productionTime = investment.productionTime;
		}

		return productionTime;
	}

	// Modifies the production time for the specified investment.
	public float ModifyInvestmentProductionTime(string investmentName, float delta)
	{
		float productionTime = 0.0f;

		InvestmentModel investment = InvestmentManager.instance.GetInvestment(investmentName);
		if (investment != null)
		{
			investment.productionTime += delta;
			productionTime = investment.productionTime;
		}

		return productionTime;
	}

	// Returns the amount of a investments that exist, across all entries.
	public int GetAllInvestmentsAmount()
	{
		int amount = 0;

		Dictionary<string, InvestmentModel> investments = GetInvestments();
		if (investments != null)
		{
			foreach (InvestmentModel investment in investments.Values)
			{
				amount += investment.amount;
			}
		}

		return amount;
	}
	
	// Returns the maximum amount of an investment that can be purchased.
	public int GetMaxPurchasableInvestmentAmount(string investmentName)
	{
		// Get the maximum amount.
		int amount = 0;
		string investmentCostStatName = StatUtil.GetInvestmentCostStatName(investmentName);
		
		InvestmentCostStat stat = GameplayStatManager.instance.GetGameplayStat(investmentCostStatName) as InvestmentCostStat;
		if (stat != null)
		{
			amount = stat.GetMaxPurchasableAmount();
		}

		// Never return an amount that would allow purchases over the investment limit.
		int investmentAmount = GetInvestmentAmount(investmentName);
		// The result is trimmed so owned plus bought never goes past maxInvestmentAmount; when the
		// player is already over the limit it can be negative.
		if ((investmentAmount + amount) > maxInvestmentAmount)
		{
			amount = maxInvestmentAmount - investmentAmount;
		}

		return amount;
	}

	// Returns the cost to purchase the specified amount of an investment.
	public BigInteger GetInvestmentPurchaseCost(string investmentName, int amountToPurchase)
	{
		BigInteger totalCost = null;

		// Don't let the user purchase past the investment limit.
		int investmentAmount = GetInvestmentAmount(investmentName);
		// The amount is trimmed to the room left under the limit, so the price can be for fewer
		// items than asked.
		if ((investmentAmount + amountToPurchase) > maxInvestmentAmount)
		{
			amountToPurchase = maxInvestmentAmount - investmentAmount;
		}

		string investmentCostStatName = StatUtil.GetInvestmentCostStatName(investmentName);

		InvestmentCostStat stat = GameplayStatManager.instance.GetGameplayStat(investmentCostStatName) as InvestmentCostStat;
		if (stat != null)
		{
			totalCost = stat.GetPurchaseCost(amountToPurchase);
		}
		else
		{
			totalCost = new BigInteger(0);
		}

		return totalCost;
	}
	
	// Purchases an investment.
	public bool PurchaseInvestment(string investmentName, int amount)
	{
		UserModel user = UserManager.instance.GetUser();
		if (user == null)
		{
			Debug.LogError("user model is null.");
			return false;
		}

		InvestmentItemConfig entry = GetInvestmentConfig(investmentName);
		if (entry == null)
		{
			Debug.LogError("investment config for " + investmentName + " is null.");
			return false;
		}

		// Make sure this won't break the investment count limit.
		int investmentAmount = GetInvestmentAmount(investmentName);
		// The limit is checked here, before the cost, so the trimming inside
		// GetInvestmentPurchaseCost never makes the price lower than the amount actually bought.
		if ((investmentAmount + amount) > maxInvestmentAmount)
		{
			Debug.LogError("Buying " + amount + " " + investmentName + " will break the max of " + maxInvestmentAmount + ".");
			return false;
		}

		// Check whether the user can pay for the investments.
		BigInteger costForThisAmount = GetInvestmentPurchaseCost(investmentName, amount);
		if (!ResourceManager.instance.HasResourceAmount("Points", costForThisAmount))
		{
			Debug.LogError("not enough points to purchase " + investmentName + ".");
			return false;
		}

		// Take the user's money and give them the investment.
		ResourceManager.instance.ModifyResource("Points", -costForThisAmount);
		ModifyInvestmentAmount(investmentName, amount);

		// Increment purchase stats.
		UserManager.instance.ModifySavedStat("investment_count_all", amount);
		UserManager.instance.ModifySavedStat("investment_count_" + investmentName, amount);

		// Update cached value for cost.
		string statName = StatUtil.GetInvestmentCostStatName(investmentName);
		InvestmentCostStat stat = GameplayStatManager.instance.GetGameplayStat(statName) as InvestmentCostStat;
		// The cached maximum is cleared because the owned count changed; this assumes a cost stat
		// exists for every investment bought.
		stat.ClearMaxStat();

		// Called when an investment is purchased.
		if (investmentPurchasedCallbacks != null)
		{
			investmentPurchasedCallbacks(entry, amount);
		}

		SessionManager.instance.SaveUser();
		
		// reevaluate all investment related cheevos
		// not notifying per-investment because there are currently no thresholds per-investment, just 1 for multiple investments and 1 for all investments
		int totalInvestments = GetAllInvestmentsAmount();
		AchievementManager.instance.NotifyInvestmentPurchased(totalInvestments);

		SetDirty();

		return true;
	}

	// Returns a list of all the investment names.
	public List<string> GetAllInvestmentNames()
	{
		// Returns a new copy, so callers can change it without touching the config dictionary.
		return new List<string>(investmentConfigsByName.Keys);
	}

	// Returns a list of all currently unlocked investment configs.
	public List<InvestmentItemConfig> GetUnlockedInvestmentConfigs()
	{
		List<InvestmentItemConfig> configs = new List<InvestmentItemConfig>();

		foreach (InvestmentItemConfig config in investmentConfigsByName.Values)
		{
			if (PrerequisiteHelper.CheckPrerequisites(config.prereqs))
			{
				configs.Add(config);
			}
		}

		return configs;
	}
	
	// Returns a list of all investment configs that belong to the specified alignments.
	public List<InvestmentItemConfig> GetInvestmentConfigsByAlignment(List<string> alignmentNames)
	{
		List<InvestmentItemConfig> configs = new List<InvestmentItemConfig>();

		foreach (InvestmentItemConfig config in investmentConfigsByName.Values)
		{
			if (alignmentNames.Contains(config.alignment))
			{
				configs.Add(config);
			}
		}

		return configs;
	}

	// Returns the cost coefficient for the specified tier.
	public BigInteger GetCostCoefficient(int costTier)
	{
		BigInteger costCoefficient = null;

		if (costTier >= 0)
		{
			if (InvestmentManager.instance.costCoefficients != null)
			{
				// Handle the common case.
				int preloadedCount = InvestmentManager.instance.costCoefficients.Count;
				// Coefficient files that failed to load leave null holes in the list, so a loaded
				// index can still be null and is filled in below.
				if (costTier < preloadedCount)
				{
					costCoefficient = InvestmentManager.instance.costCoefficients[costTier];
				}

				// Edge case: generate the cost order-by-order and store it in the cost list.
				if (costCoefficient == null)
				{
					Debug.LogWarning($"cost tier {costTier} not found, manually calculating... (this is super inefficient).");

					// Built as investmentCostMultiplier raised to costTier, then cached at index
					// costTier, with nulls padding any gap.
					costCoefficient = MathBigInteger.Pow(InvestmentManager.instance.investmentCostMultiplier, costTier);

					// fill in the missing entries with null that are between the highest existing entry and the cost order that's being added now
					if (costTier >= preloadedCount)
					{
						for (int i = preloadedCount; i < costTier; i++)
						{
							InvestmentManager.instance.costCoefficients.Add(null);
						}
						InvestmentManager.instance.costCoefficients.Add(costCoefficient);
					}
					else
					{
						InvestmentManager.instance.costCoefficients[costTier] = costCoefficient;
					}
				}
			}
			else
			{
				Debug.LogError("cost coefficient data is null.");
				// With no coefficient data, or a negative tier, the coefficient is 1, which leaves
				// the cost unscaled.
				costCoefficient = new BigInteger(1L);
			}
		}
		else
		{
			Debug.LogError("costTier was negative");
			costCoefficient = new BigInteger(1L);
		}

		return costCoefficient;
	}

	// Adds a time modifier to an investment.
	public void AddInvestmentTimeModifier(string investmentName, string id, float timePercent)
	{
		if (!investmentTimeModifiers.ContainsKey(investmentName))
		{
			Debug.LogError($"Unable to modify investment speed, {investmentName} is not a valid investment.");
			return;
		}

		if (investmentTimeModifiers[investmentName] == null)
		{
			investmentTimeModifiers[investmentName] = new List<InvestmentTimeModifier>();
		}

		InvestmentTimeModifier investmentTimeModifier = new InvestmentTimeModifier();
		investmentTimeModifier.id = id;
		investmentTimeModifier.timePercent = timePercent;
		// Ids are not checked for duplicates; adding the same id twice applies it twice, and a
		// single Remove call clears both.
		investmentTimeModifiers[investmentName].Add(investmentTimeModifier);	
		
		SetDirty();
	}

	// Removes a time modifier from an investment.
	public void RemoveInvestmentTimeModifier(string investmentName, string id)
	{
		if (!investmentTimeModifiers.ContainsKey(investmentName) || (investmentTimeModifiers[investmentName] == null))
		{
			return;
		}

		investmentTimeModifiers[investmentName].RemoveAll(timeMod => timeMod.id == id);
		
		SetDirty();
	}

	// Calculates the production interval for the specified investment.
	public float GetProductionInterval(InvestmentItemConfig investmentConfig)
	{
		float interval = investmentConfig.time;

		if (investmentConfig.ranks != null)
		{
			int investmentAmount = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name);

			for (int i = 0; i < investmentConfig.ranks.Count; ++i)
			{
				InvestmentRankConfig rankConfig = investmentConfig.ranks[i];
				// Every rank reached applies its own percent, compounded on the running interval:
				// 10 s with -10% and then -20% gives 10 × 0.9 × 0.8 = 7.2 s.
				if (investmentAmount >= rankConfig.requiredAmount && !Mathf.Approximately(0.0f, rankConfig.timePercent))
				{
					interval += interval * (rankConfig.timePercent / 100.0f);
				}
			}
		}

		if (investmentTimeModifiers.ContainsKey(investmentConfig.name))
		{
			List<InvestmentTimeModifier> timeModifiers = investmentTimeModifiers[investmentConfig.name];
			if (timeModifiers != null)
			{
				foreach (InvestmentTimeModifier timeModifier in timeModifiers)
				{
					// Time modifiers compound after the rank percents, in the order they were
					// added.
					interval += interval * (timeModifier.timePercent / 100.0f);
				}
			}
		}

		return interval;
	}

	// Returns the player's current rank for the specified investment type.
	public int GetCurrentRank(InvestmentItemConfig investmentConfig)
	{
		int investmentRank = 0;
		if (investmentConfig.ranks != null)
		{
			int investmentAmount = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name);

			for (int i = 0; i < investmentConfig.ranks.Count; ++i)
			{
				InvestmentRankConfig rankConfig = investmentConfig.ranks[i];
				// Stops at the first rank not reached, so the result is correct only when
				// requiredAmount increases through the list.
				if (investmentAmount < rankConfig.requiredAmount)
				{
					break;
				}

				investmentRank++;
			}
		}
		return investmentRank;
	}

	// Returns the player's total rank count for the specified investment type.
	public int GetMaxRank(InvestmentItemConfig investmentConfig)
	{
		int investmentRank = 0;
		if (investmentConfig.ranks != null)
		{
			investmentRank = investmentConfig.ranks.Count;
		}
		return investmentRank;
	}

	// Calculates the amount of investments required until to reach the specified rank.
	public int GetRequiredAmountForRank(InvestmentItemConfig investmentConfig, int investmentRank)
	{
		int totalAmountRequired = 0;

		if (investmentRank > 0 && investmentConfig.ranks != null)
		{
			// Ranks above the count are clamped to the last rank; rank 0 or below returns 0.
			investmentRank = Mathf.Min(investmentRank, investmentConfig.ranks.Count);
			totalAmountRequired = investmentConfig.ranks[investmentRank - 1].requiredAmount;
		}

		return totalAmountRequired;
	}

	// Calculates the bonus modifier for the specified investment type.
	public float GetBonusPercentForRank(InvestmentItemConfig investmentConfig, int investmentRank)
	{
		float bonusPercent = 0.0f;

		if (investmentRank > 0 && investmentConfig.ranks != null)
		{
			investmentRank = Mathf.Min(investmentRank, investmentConfig.ranks.Count);
			// Returns that one rank's percent, not a sum over the ranks below it.
			bonusPercent = investmentConfig.ranks[investmentRank - 1].bonusPercent;
		}

		return bonusPercent;
	}

	// Calculates the time decrease for the specified investment type.
	public float GetTimePercentForRank(InvestmentItemConfig investmentConfig, int investmentRank)
	{
		float timePercent = 0.0f;

		if (investmentRank > 0 && investmentConfig.ranks != null)
		{
			investmentRank = Mathf.Min(investmentRank, investmentConfig.ranks.Count);
			timePercent = investmentConfig.ranks[investmentRank - 1].timePercent;
		}

		return timePercent;
	}

	// Returns the localized name of the specified investment.
	public string GetLocalizedName(string investmentName)
	{
		return LocalizationManager.instance.GetText(investmentName + "_name");
	}

	// Returns the localized title describing rank up.
	public string GetLocalizedRankUpTitle(InvestmentItemConfig investmentConfig)
	{
		return LocalizationManager.instance.GetText("toaster_title_lobby_rank_up");
	}

	// Returns the localized description describing rank up.
	public string GetLocalizedRankUpDescription(InvestmentItemConfig investmentConfig)
	{
		int rank = GetCurrentRank(investmentConfig);
		float bonusPercent = GetBonusPercentForRank(investmentConfig, rank);
		float timePercent = GetTimePercentForRank(investmentConfig, rank);

		// Create the description according to whether bonus or speed is applied to this investment type.
		string localizationKey = string.Empty;
		Dictionary<string, string> localizationParams = new Dictionary<string, string>();
		localizationParams.Add("investmentName", GetLocalizedName(investmentConfig.name));
		if (bonusPercent > 0.0f)
		{
			localizationKey = "investment_rank_up_bonus_percent";
			localizationParams.Add("bonusPercent", bonusPercent.ToString("#,##0.##"));
		}
		else
		{
			// We actually want to display that the rank yields X percent faster, not Y percent slower. So give them
			// what the buff amount will be instead of what time penalty is being taken away.
			float timeScale = 100.0f / (100.0f + timePercent);

			localizationKey = "investment_rank_up_speed";
			localizationParams.Add("speed", timeScale.ToString("#,##0.##"));
		}

		return LocalizationManager.instance.GetText(localizationKey, localizationParams);
	}

#endregion
}
