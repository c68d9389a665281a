/*
 * Drives one investment row. Populate binds a config, sets the name, rank bar and sprite, and then
 * RefreshState redraws cost, production progress, timer, buy button and animator flags from
 * manager state on each frame once the game is ready. Buy-amount and stat-change callbacks, added
 * in Awake and removed in OnDestroy, also trigger a refresh, and the buy-amount one replaces the
 * stored purchase quantity. A buy click purchases GetPurchaseQuantity units, then updates the
 * sprite animator, rank label and bar, plays effects and refreshes. Populate has to run first,
 * since RefreshState reads investmentConfig.
 */
using System.Collections.Generic;
using System.Globalization;
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class InvestmentGridItem : MonoBehaviour {
	[SerializeField]
	private Animator m_progressBarAnimator;
	[SerializeField]
	private Color m_bgColorEnabled;
	[SerializeField]
	private Color m_bgColorDisabled;

	[SerializeField]
	private Text m_progressBarLabel;
	[SerializeField]
	private Text m_investmentAmountLabel;

	public InvestmentItemConfig investmentConfig { get; private set; }

	public RectTransform investmentSpriteContainer;
	public Image investmentBackgroundImage;
	public Text investmentNameLabel;
	public Text investmentRankLabel;
	public Text investmentTimerLabel;
	public Text investmentCostLabel;
	public ProgressBarBehaviour investmentProductionProgressBar;
	public ProgressBarBehaviour investmentRankProgressBar;
	public Button buyButton;
	public GameObject pfxHolder;
	public GameObject ftueInvestmentClick;

	public bool showFTUEInvestmentClick;

	public bool isFTUEPurchaseLocked;

	/// <summary>
	/// Threshold for the uniform roll in RefreshState; a roll at or below it fires the Idle
	/// trigger.
	/// </summary>
	private const float IDLE_FIDGET_ROLL = 0.001f;

	private Animator m_spriteAnimator;

	/// <summary>
	/// Parameter names are hashed once so the per-frame SetBool calls avoid string lookups.
	/// </summary>
	private int m_animatorParameterPurchasableId = Animator.StringToHash("Purchasable");
	private int m_animatorParameterShowPerSecond = Animator.StringToHash("ShowPerSecond");

	// Purchase amount used to determine how many investments should be purchased
	// a value of -1 means the "MAX" option is being used.
	private int m_purchaseQuantity;

	// Caches replacement dictionaries to be passed into localize key later.
	private Dictionary<string, string> m_cachedBuyCostReplacements = new Dictionary<string, string>();
	private Dictionary<string, string> m_cachedPerSecondReplacements = new Dictionary<string, string>();

	/// <summary>
	/// When set, the production label appends the per-second figure even for slow investments;
	/// ToggleForceShowPerSec flips it.
	/// </summary>
	public bool m_forceShowPerSec = false;

	void Awake() {
		// OnDestroy removes these same handlers so the managers do not keep calling into a
		// destroyed row.
		ResourceManager.instance.buyAmountUpdatedCallbacks += BuyAmountUpdated;
		GameplayStatManager.instance.statChangedCallbacks += OnGameplayStatChanged;
	}

	void OnDestroy() {
		ResourceManager.instance.buyAmountUpdatedCallbacks -= BuyAmountUpdated;
		GameplayStatManager.instance.statChangedCallbacks -= OnGameplayStatChanged;
	}

	void Update() {
		// RefreshState queries managers for points, costs and stats, so it waits until the game
		// reports ready.
		if (GameManager.IsReady()) {
			RefreshState();
		}
	}

	public void Populate(InvestmentItemConfig investmentConfig) {
		this.investmentConfig = investmentConfig;

		// Takes the current global buy amount, which may be -1 for MAX, so a row bound after the
		// last buy-amount callback still matches it.
		m_purchaseQuantity = ResourceManager.instance.buyAmount;

		if (investmentNameLabel != null) {
			investmentNameLabel.text = InvestmentManager.instance.GetLocalizedName(investmentConfig.name).ToUpper();
		}

		if (investmentRankProgressBar != null) {
			int currRank = InvestmentManager.instance.GetCurrentRank(investmentConfig);
			int investmentAmount = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name);
			int requiredAmount = InvestmentManager.instance.GetRequiredAmountForRank(investmentConfig, currRank);

			// At max rank there is no next threshold, so the bar spans the current rank's
			// requirement and shows the full owned amount.
			if (currRank >= InvestmentManager.instance.GetMaxRank(investmentConfig)) {
				investmentRankProgressBar.maxValue = requiredAmount;
				investmentRankProgressBar.currentValue = investmentAmount;
			}
			else {
				// Otherwise the bar covers only the span between this rank's threshold and the
				// next: thresholds 25 and 50 with 30 owned give max 25 and current 5.
				int nextRequiredAmount = InvestmentManager.instance.GetRequiredAmountForRank(investmentConfig, currRank + 1);
				investmentRankProgressBar.maxValue = nextRequiredAmount - requiredAmount;
				investmentRankProgressBar.currentValue = investmentAmount - requiredAmount;
			}
		}

		if (investmentRankLabel != null) {
			investmentRankLabel.text = "RANK " + InvestmentManager.instance.GetCurrentRank(investmentConfig);
		}

		if (investmentSpriteContainer) {
			// Clears the sprite from an earlier Populate so that a rebound row keeps a single
			// sprite child.
			GameObjectUtil.DestroyChildren(investmentSpriteContainer.gameObject);

			GameObject prefab = UnityResourceManager.instance.GetPrefabResource(investmentConfig.name + "_sprite");
			if (prefab) {
				UIUtil.AddChild(investmentSpriteContainer.gameObject, prefab);
			}

			// May be null when no animator is found, in which case every Animator* helper skips
			// its call.
			m_spriteAnimator = investmentSpriteContainer.GetComponentInChildren<Animator>();
			
			AnimatorUpdateQuantity();
		}

		if (investmentBackgroundImage) {
			Sprite bgSprite = SpriteManager.instance.GetSprite(investmentConfig.name + "_bg", "investment_default_1_bg");
			investmentBackgroundImage.sprite = bgSprite;
		}

		RefreshState();
	}
	
	public void PulseInvestmentAmountLabel() {
		Vector3 finalScale = new Vector3(1.2f,1.2f,1.2f);
		
		// Cancelling running tweens and resetting the scale first keeps quick repeated purchases
		// from stacking pulses or leaving the label enlarged.
		LeanTween.cancel(m_investmentAmountLabel.gameObject);
		
		RectTransform myRectTransform = (RectTransform)m_investmentAmountLabel.gameObject.transform;
		
		myRectTransform.localScale =  Vector2.one;
		
		LeanTween.scale (m_investmentAmountLabel.gameObject, finalScale, 0.1F).setLoopType(LeanTweenType.linear).setLoopPingPong().setRepeat (2);
	}

	private void AnimatorUpdateQuantity() {
		if (m_spriteAnimator) {
			int count = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name);
			m_spriteAnimator.SetInteger("Quantity", count);
		}
	}

	private void AnimatorPurchaseTrigger() {
		if (m_spriteAnimator) {
			m_spriteAnimator.SetTrigger("Purchase");
		}
	}

	private void AnimatorIdleTrigger() {
		if (m_spriteAnimator) {
			m_spriteAnimator.SetTrigger("Idle");
		}
	}

	private void AnimatorMilestoneTrigger() {
		if (m_spriteAnimator) {
			m_spriteAnimator.SetTrigger("Milestone");
			// Clearing Purchase keeps the purchase trigger set just before in OnBuyInvestmentClick
			// from firing after the milestone.
			m_spriteAnimator.ResetTrigger("Purchase");
		}
	}

	private void AnimatorUpdatePurchasable(bool canPurchase) {
		if (m_spriteAnimator) {
			m_spriteAnimator.SetBool(m_animatorParameterPurchasableId, canPurchase);
		}
	}

	private void RefreshState() {
		BigInteger playerPoints = ResourceManager.instance.GetResource("Points");
		// Resolved once so the cost, the buy check and the cost label all use the same quantity.
		int purchaseQuantity = GetPurchaseQuantity();

		BigInteger purchaseCost = InvestmentManager.instance.GetInvestmentPurchaseCost(investmentConfig.name, purchaseQuantity);

		int count = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name);

		// Update progress bar based on per second bonus when there is no owned investment
		// and locked states.
		string investmentBonusStatName = StatUtil.GetInvestmentBonusStatName(investmentConfig.name);
		InvestmentBonusStat statBonus =
			GameplayStatManager.instance.GetGameplayStat(investmentBonusStatName) as InvestmentBonusStat;
		// Elapsed time of the current cycle and the cycle length, in seconds; the progress bar and
		// the timer label both compare the two.
		float productionTime = InvestmentManager.instance.GetInvestmentProductionTime(investmentConfig.name);
		float productionInterval = InvestmentManager.instance.GetProductionInterval(investmentConfig);

		// Don't show drillmaster progress if investment produces less than every 200 ms.
		bool showPerSecond = productionInterval < 0.2f;

		// Buying needs the first-time-user lock off, enough points for the whole quantity, and an
		// owned count below the global cap.
		bool canPurchase = !isFTUEPurchaseLocked &&
		                   playerPoints >= purchaseCost && count < InvestmentManager.instance.maxInvestmentAmount;

		if (m_progressBarLabel != null) {
			// No bonus stat leaves the label blank; with none owned it shows the config's base
			// bonus; otherwise it shows the current stat value.
			if (statBonus == null) {
				m_progressBarLabel.text = string.Empty;
			}
			else if (count == 0) {
				m_progressBarLabel.text = "$" + BigIntegerUtil.Abbreviate(investmentConfig.bonus, 3);
			}
			else {
				// The per-second text is added when forced, when the cycle is faster than 0.2 s,
				// or while an InvestmentDisplayPerSecondEffect is active.
				bool appendPerSec = m_forceShowPerSec || showPerSecond || EffectManager.instance.HasEffectByType("InvestmentDisplayPerSecondEffect");
				if (appendPerSec) {
					m_cachedPerSecondReplacements["production"] =
						BigIntegerUtil.Abbreviate(statBonus.perSecStatValue, 3);
				}

				string perSecondText = appendPerSec ? LocalizationManager.instance.GetText(
					"investment_production",
					m_cachedPerSecondReplacements) : string.Empty;
				// Fast investments show only the per-second text; slower ones show the cycle value
				// followed by the per-second text in a smaller rich-text size span.
				string progressText = showPerSecond
					? perSecondText
					: "$" + BigIntegerUtil.Abbreviate(statBonus.statValue, 3) + (appendPerSec ? " <size=25>(" + perSecondText + ")</size>" : string.Empty);
				m_progressBarLabel.text = progressText;
			}
		}

		if (investmentProductionProgressBar != null) {
			// A fast cycle pins the bar full; slower ones are scaled to milliseconds, so 2.5 s
			// elapsed of 4 s gives 2500 of 4000.
			if (showPerSecond) {
				investmentProductionProgressBar.maxValue = 1;
				investmentProductionProgressBar.currentValue = 1;
			}
			else {
				investmentProductionProgressBar.maxValue = productionInterval * 1000;
				investmentProductionProgressBar.currentValue = (productionTime * 1000);
			}

			if (m_progressBarAnimator) {
				m_progressBarAnimator.SetBool(m_animatorParameterShowPerSecond, showPerSecond);

			}

		}

		if (investmentRankProgressBar != null) {
			// Rank widgets stay hidden until at least one unit is owned.
			investmentRankProgressBar.gameObject.SetActive(count > 0);
		}

		if (investmentRankLabel != null) {
			investmentRankLabel.gameObject.SetActive(count > 0);
		}

		if (investmentTimerLabel != null) {
			if (showPerSecond) {
				investmentTimerLabel.text = string.Empty;
			}
			else {
				// More than 10 s remaining goes to TimeUtil.FormatTime as truncated whole seconds
				// (12.7 gives 12); otherwise one decimal is shown with a dot in any culture, so
				// 3.46 gives "3.5s".
				float diff = productionInterval - productionTime;
				if (diff > 10) {
					investmentTimerLabel.text = TimeUtil.FormatTime((int) (diff));
				}
				else {
					investmentTimerLabel.text = diff.ToString("0.0", CultureInfo.InvariantCulture) + "s";
				}
			}
		}

		if (investmentCostLabel != null) {
			// The locked message takes priority over the max message, which takes priority over
			// the cost text built from the "cost" and "amount" replacements.
			if (isFTUEPurchaseLocked) {
				investmentCostLabel.text = LocalizationManager.instance.GetText("investment_locked");
			}
			else if (count >= InvestmentManager.instance.maxInvestmentAmount) {
				investmentCostLabel.text = LocalizationManager.instance.GetText("investment_max");
			} else {
				string formattedCost = BigIntegerUtil.Abbreviate(purchaseCost, 3);
				
				m_cachedBuyCostReplacements["cost"] = formattedCost;
				m_cachedBuyCostReplacements["amount"] = purchaseQuantity.ToString();
				investmentCostLabel.text = LocalizationManager.instance.GetText(
				"investment_cost", m_cachedBuyCostReplacements);
			}
		}

		if (buyButton != null) {
			buyButton.interactable = canPurchase;
		}

		AnimatorUpdatePurchasable(canPurchase);

		// Each refresh, there is a 1 per 1000 chance of idling each row
		float idle = UnityEngine.Random.Range(0f, 1f);
		if (idle <= IDLE_FIDGET_ROLL) {
			AnimatorIdleTrigger();
		}

		if (ftueInvestmentClick != null) {
			// The first-time-user pointer shows only when its flag is set and the row can be
			// bought right now.
			if (canPurchase && showFTUEInvestmentClick) {
				ftueInvestmentClick.SetActive(true);
			}
			else {
				ftueInvestmentClick.SetActive(false);
			}
		}

		if (m_investmentAmountLabel) {
			m_investmentAmountLabel.text = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name).ToString();
		}

		if (investmentBackgroundImage) {
			Color bgColor = (count > 0) ? m_bgColorEnabled : m_bgColorDisabled;

			investmentBackgroundImage.color = bgColor;
		}
	}

	/// <summary>
	/// Resolves how many units one click buys. For MAX (-1) it takes the most the player can buy,
	/// falling back to 1 when that is zero or less, so a cost can still be priced. Otherwise the
	/// quantity is capped at the global limit: owning 95 with a cap of 100 and quantity 10 returns
	/// 5, and at the cap it returns 0.
	/// </summary>
	public int GetPurchaseQuantity() {
		int count = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name);
		if (m_purchaseQuantity == -1) {
			int max = InvestmentManager.instance.GetMaxPurchasableInvestmentAmount(investmentConfig.name);

			return max > 0 ? max : 1;
		}

		if (count + m_purchaseQuantity > InvestmentManager.instance.maxInvestmentAmount) {
			return InvestmentManager.instance.maxInvestmentAmount - count;
		}

		return m_purchaseQuantity;
	}

	// Delegate for button click event
	public void OnBuyInvestmentClick() {
		// Find out if we are unlocking a new investment type
		BigInteger prevInvestmentCount =
			UserManager.instance.GetSavedStatAllValue("investment_count_" + investmentConfig.name);
		// Unlocking is judged from the saved all-time count being below 1, read before the
		// purchase changes it.
		bool unlockingInvestment = prevInvestmentCount < 1;

		// The rank is captured before buying so that a rank-up can be detected by comparing it
		// afterwards.
		int currentRank = InvestmentManager.instance.GetCurrentRank(investmentConfig);

		// Nothing below runs if the manager refuses the purchase.
		if (InvestmentManager.instance.PurchaseInvestment(investmentConfig.name, GetPurchaseQuantity())) {
			AnimatorUpdateQuantity();
			AnimatorPurchaseTrigger();

			if (unlockingInvestment) {
				AnimatorMilestoneTrigger();
			}

			// Find out if this purchase triggered a rank-up
			int newRank = InvestmentManager.instance.GetCurrentRank(investmentConfig);
			if (newRank > currentRank) {
				// On a rank-up the bar is rescaled to the new rank's span; otherwise only its
				// current value moves.
				UpdateRankProgressBar(true);
				PlayRankUpAnimation();
			}
			else {
				UpdateRankProgressBar(false);
			}

			PulseInvestmentAmountLabel();
			AudioManager.instance.Play("buy_lobbyist");
			RefreshState();
		}
	}

	private void PlayRankUpAnimation() {
		string title = InvestmentManager.instance.GetLocalizedRankUpTitle(investmentConfig);
		string description = InvestmentManager.instance.GetLocalizedRankUpDescription(investmentConfig);
		ToasterManager.instance.ShowToaster(ToasterType.InvestmentBonus, title, description);

		if (pfxHolder != null) {
			PFXManager.instance.Play("cash_fountain", pfxHolder);
		}

		AudioManager.instance.Play("purchase_upgrade");

		AnimatorMilestoneTrigger();
	}

	private void UpdateRankProgressBar(bool isRankUp) {
		int currentRank = InvestmentManager.instance.GetCurrentRank(investmentConfig);
		if (investmentRankLabel != null) {
			investmentRankLabel.text = "RANK " + currentRank;
		}
		// The bar is optional, as Populate and the refresh treat it.
		if (investmentRankProgressBar == null) {
			return;
		}

		if (currentRank >= InvestmentManager.instance.GetMaxRank(investmentConfig)) {
			// At max rank the bar is filled to its existing maximum instead of recomputing a span.
			investmentRankProgressBar.currentValue = investmentRankProgressBar.maxValue;
		}
		else {
			int investmentAmount = InvestmentManager.instance.GetInvestmentAmount(investmentConfig.name);
			int requiredAmount = InvestmentManager.instance.GetRequiredAmountForRank(investmentConfig, currentRank);
			if (isRankUp) {
				int nextRequiredAmount =
					InvestmentManager.instance.GetRequiredAmountForRank(investmentConfig, currentRank + 1);
				investmentRankProgressBar.maxValue = nextRequiredAmount - requiredAmount;
				investmentRankProgressBar.currentValue = 0;
			}

			investmentRankProgressBar.currentValue = investmentAmount - requiredAmount;
			AudioManager.instance.Play("lose_money");
		}
	}

	/// <summary>
	/// Called by ResourceManager when the global buy amount changes; -1 selects MAX.
	/// </summary>
	private void BuyAmountUpdated(int amount) {
		m_purchaseQuantity = amount;
		RefreshState();
	}

	private void OnGameplayStatChanged(string statName) {
		// Only this investment's cost stat triggers a redraw; other stat changes are ignored.
		if (!string.IsNullOrEmpty(investmentConfig.name) &&
		    statName == StatUtil.GetInvestmentCostStatName(investmentConfig.name)) {
			RefreshState();
		}
	}

	/// <summary>
	/// Debug function for testing what investment per second will look like once the panel
	/// immediately turns on the drillmaster animation when investment amount is greater or equal to 1.
	/// </summary>
	public void ToggleForceShowPerSec() {
		m_forceShowPerSec = !m_forceShowPerSec;
	}
}
