/*
 * Runs in-app purchases for configured bundles and decides which bundles are offered.
 * Initialization loads the bundle config, asks the platform layer for store product data (up to
 * three attempts) and then waits for the user's install timer before activating bundles. A
 * purchase moves through Purchase, OnPurchaseSuccess, ProvisionRewards, OnProvisionSuccess,
 * ConsumeProduct and OnPurchaseComplete, with m_pendingPurchase holding the single transaction in
 * flight. Purchases the platform reports as unprovisioned are queued, and each completion pulls
 * the next one through the same provisioning path. Bundle activation, expiry and impressions are
 * stored as UserManager timers and flags keyed by bundle name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Alvedex;
using Newtonsoft.Json;

public class IAPManager : MonoBehaviourSingleton<IAPManager>
{
	public delegate void IAPPurchaseDelegate(IAPPurchase purchase);

	/// <summary>
	/// Total product-data requests before giving up: attempts counted 1, 2, 3 after failures, so a
	/// third failure ends the retries.
	/// </summary>
	private const int MAX_REQUEST_ATTEMPTS = 3;

	/// <summary>
	/// Store products returned by the platform; stays null until a product request succeeds, which
	/// makes every non-editor bundle inactive.
	/// </summary>
	private List<IAPProduct> m_products = null;

	/// <summary>
	/// The one purchase or queued provision in flight; while set, Purchase and
	/// ProcessPendingProvisions refuse to start another.
	/// </summary>
	private IAPPurchase m_pendingPurchase = null;
	/// <summary>
	/// Filled from the platform's unprovisioned purchases after product data arrives, or replaced
	/// by ProcessPendingProvisions' argument.
	/// </summary>
	private Queue<IAPPurchase> m_pendingProvisionQueue = null;
	/// <summary>
	/// Blocking "processing purchases" alert shown while the queue is drained; also the marker that
	/// a drain is in progress.
	/// </summary>
	private AlertDialog m_pendingProvisionAlert = null;

	/// <summary>
	/// Polled by Initialize; set on product success, after the last failed retry, or when no
	/// bundles are configured.
	/// </summary>
	public bool initialized { get; private set; }
	public IAPConfig config { get; private set; }

	public int requestAttempts { get; private set; }

	private void Awake()
	{
		// Keeps the manager across scene loads so platform callbacks still reach it.
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Must finish before Initialize, which reads config without a null check.
	/// </summary>
	public IEnumerator PreInitialize()
	{
		config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<IAPConfig>("config", "iap");
		if (config == null)
		{
			// Without a config, every coroutine running on this component is stopped.
			StopAllCoroutines();
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// When the config disables IAP, marks itself initialized without touching the platform.
	/// </summary>
	public IEnumerator Initialize()
	{
		if (!config.disabled)
		{
			yield return MonoBehaviourSingleton<IAPPlatformManager>.instance.StartCoroutine(MonoBehaviourSingleton<IAPPlatformManager>.instance.Initialize());

			// Callbacks from this request, not this coroutine, set initialized; the loop below
			// only polls.
			RequestProductData();

			// Initialization finishes when the product request succeeds, all retries fail or the
			// config lists no bundles; each path sets initialized.
			while (!initialized)
			{
				yield return new WaitForSeconds(0.2f);
			}
		}
		else
		{
			initialized = true;
		}
		yield return null;
	}

	/// <summary>
	/// Also invoked by name for retries, so renaming it requires changing the Invoke string in
	/// OnRequestProductDataFailure.
	/// </summary>
	void RequestProductData()
	{
		if (!PlatformUtil.isEditor)
		{
			Debug.Log("requesting product data attempt " + requestAttempts + "...");
		}

		List<IAPBundleConfig> bundles = GetBundleConfigs();
		if (bundles != null)
		{
			List<string> productIds = new List<string>();
			foreach (IAPBundleConfig bundleConfig in bundles)
			{
				productIds.Add(bundleConfig.productId);
			}

			MonoBehaviourSingleton<IAPPlatformManager>.instance.RequestProductData(productIds.ToArray(), OnRequestProductDataSuccess, OnRequestProductDataFailure);

			// Each attempt starts its own waiter; bundle activation runs once per waiter, after
			// install data exists.
			StartCoroutine(WaitForApplicationInstallData());
		}
		else
		{
			// no bundles to request: initialize with no product list
			initialized = true;
		}
	}

	void OnRequestProductDataSuccess(List<IAPProduct> products)
	{
		if (!PlatformUtil.isEditor)
		{
			Debug.Log("product data request success: " + JsonConvert.SerializeObject(products));
		}

		m_products = products;
		// Grabbed only after products load, so queued provisions can find product ids; draining
		// starts when ProcessPendingProvisions is called.
		m_pendingProvisionQueue = MonoBehaviourSingleton<IAPPlatformManager>.instance.GetUnprovisionedPurchases();

		initialized = true;

		if (!PlatformUtil.isEditor)
		{
			Debug.Log("IAPManager initialized.");
		}
	}

	void OnRequestProductDataFailure(string error)
	{
		Debug.LogWarning("RequestProductDataFailure - product data request failed: " + error);

		// Example: first failure makes it 1 and retries after one second; the third failure makes
		// it 3 and ends retrying.
		requestAttempts++;

		if (requestAttempts < MAX_REQUEST_ATTEMPTS)
		{
			Invoke("RequestProductData", 1);
		}
		else
		{
			// for now, initialize if product information failed
			this.initialized = true;
		}
	}

	IEnumerator WaitForApplicationInstallData()
	{
		// On web, waits for the Kreds manager to initialize first; OnPurchaseComplete applies the
		// same condition before activating bundles.
		if (PlatformUtil.isWeb)
		{
			while (!MonoBehaviourSingleton<KongregateKredsManager>.instance.initialized)
			{
				yield return new WaitForSeconds(0.2f);
			}
		}

		// wait for UserManager to set install time
		int installTimestamp = 0;
		// A timer value of 0 means not yet set, so this polls every 0.2 seconds until UserManager
		// records install time.
		while (installTimestamp == 0)
		{
			installTimestamp = MonoBehaviourSingleton<UserManager>.instance.GetTimer("ApplicationInstall", 0);
			yield return new WaitForSeconds(0.2f);
		}

		ActivateBundles(true);
	}

	public bool HasPendingPurchase()
	{
		return (m_pendingPurchase != null);
	}

	/// <summary>
	/// Rejected calls (a purchase already pending or an unknown bundle name) are only logged; the
	/// callback is not invoked.
	/// </summary>
	public void Purchase(string bundleName, string context, IAPPurchaseDelegate callback)
	{
		if (m_pendingPurchase == null)
		{
			IAPBundleConfig bundle = GetBundleConfig(bundleName);
			if (bundle != null)
			{
				m_pendingPurchase = new IAPPurchase
				{
					productId = bundle.productId,
					context = context,
					purchaseCallback = callback
				};

				// The last argument is a fixed 1 passed to analytics.
				AnalyticsHelper.TrackStartPurchase(bundle, context, 1);

				MonoBehaviourSingleton<IAPPlatformManager>.instance.PurchaseProduct(bundle, OnPurchaseSuccess, OnPurchaseFailure);
			}
			else
			{
				Debug.LogWarning("Bundle config not found");
			}
		}
		else
		{
			Debug.LogWarning("Pending purchase in progress");
		}
	}

	/// <summary>
	/// The validation code and purchase data are kept on the pending purchase for provisioning and
	/// for consuming the product later.
	/// </summary>
	void OnPurchaseSuccess(string validationCode, string purchaseData)
	{
		if (!PlatformUtil.isEditor)
		{
			Debug.Log("OnPurchaseSuccess");
		}

		if (m_pendingPurchase != null)
		{
			m_pendingPurchase.validationCode = validationCode;
			m_pendingPurchase.purchaseData = purchaseData;

			ProvisionRewards();
		}
		else
		{
			Debug.LogWarning("Pending purchase was null");
		}
	}

	void OnPurchaseFailure(string error)
	{
		if (!PlatformUtil.isEditor)
		{
			Debug.Log("OnPurchaseFailure " + error);
		}

		AnalyticsHelper.TrackFailedPurchase(error);

		OnPurchaseComplete();
	}

	/// <summary>
	/// Also called from OnPurchaseComplete, so each finished provision pulls the next queued one
	/// until the queue is empty.
	/// </summary>
	public void ProcessPendingProvisions(Queue<IAPPurchase> queueOverride = null)
	{
		if (queueOverride != null)
		{
			m_pendingProvisionQueue = queueOverride;
		}

		// An empty or missing queue ends a drain: if the processing alert is open it is replaced
		// by a "processed" alert; otherwise nothing happens.
		if (m_pendingProvisionQueue == null || m_pendingProvisionQueue.Count == 0)
		{
			if (m_pendingProvisionAlert != null)
			{
				m_pendingProvisionAlert.Close();
				m_pendingProvisionAlert = null;

				string title = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchasesProcessed", "AlertTitle_");
				string message = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchasesProcessed", "AlertMessage_");
				DialogHelper.DisplayAlert(title, message, null);
			}

			return;
		}

		if (m_pendingPurchase != null)
		{
			Debug.LogWarning("ProcessPendingProvisions - another iap transaction is pending.");
			return;
		}

		if (m_pendingProvisionAlert == null)
		{
			string title = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("ProcessingPurchases", "AlertTitle_");
			string message = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("ProcessingPurchases", "AlertMessage_");
			m_pendingProvisionAlert = DialogHelper.DisplayAlert(title, message, null);
			// The alert's selectable components are disabled so the player cannot dismiss it while
			// provisions run.
			m_pendingProvisionAlert.DisableAllSelectableComponents(true, true);
		}

		// A null entry leaves no pending purchase and provisions nothing on this call.
		m_pendingPurchase = m_pendingProvisionQueue.Dequeue();
		if (m_pendingPurchase != null)
		{
			ProvisionRewards();
		}
	}

	void ProvisionRewards()
	{
		if (!PlatformUtil.isEditor)
		{
			Debug.Log("ProvisionRewards " + m_pendingPurchase.productId);
		}

		// In the editor, server provisioning is skipped and rewards are applied directly.
		if (PlatformUtil.isEditor)
		{
			OnProvisionSuccess();
		}
		else
		{
			IAPBundleConfig bundleConfig = GetBundleConfigByProductId(m_pendingPurchase.productId);
			MonoBehaviourSingleton<IAPPlatformManager>.instance.ProvisionRewards(bundleConfig, m_pendingPurchase, OnProvisionRewardsResult);
		}
	}

	void OnProvisionRewardsResult(bool success, Dictionary<string, object> results)
	{
		if (success)
		{
			OnProvisionSuccess();
		}
		else
		{
			// Failure reason defaults to empty unless the result dictionary carries an
			// ErrorMessage entry.
			string reason = string.Empty;

			if (results != null && results.ContainsKey("ErrorMessage"))
			{
				reason = results["ErrorMessage"].ToString();
			}

			OnProvisionFailure(reason);
		}
	}

	/// <summary>
	/// Rewards and purchase bookkeeping are saved before the store purchase is consumed;
	/// consumption then finishes the flow through its own callbacks.
	/// </summary>
	void OnProvisionSuccess()
	{
		IAPBundleConfig bundleConfig = GetBundleConfigByProductId(m_pendingPurchase.productId);
		if (bundleConfig != null)
		{
			RewardHelper.ApplyRewards(bundleConfig.rewards);

			// Per-bundle purchase count, e.g. a bundle named Starter uses counter
			// IAPPurchase_Starter, going 0 to 1 on the first buy.
			string purchaseCounterName = "IAPPurchase_" + bundleConfig.name;
			int purchaseCount = MonoBehaviourSingleton<UserManager>.instance.GetCounter(purchaseCounterName);
			MonoBehaviourSingleton<UserManager>.instance.SetCounter(purchaseCounterName, purchaseCount + 1);
			MonoBehaviourSingleton<UserManager>.instance.SetFlag("isPayer", true);
			// Server-time stamp that AreReactivationRequirementsMet compares with bundle
			// activation times.
			MonoBehaviourSingleton<UserManager>.instance.SetTimer("MostRecentPurchaseTime", MonoBehaviourSingleton<TimeManager>.instance.serverTime);

			MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
		}

		// Tracked even when no bundle config matches the product id, in which case no rewards are
		// applied.
		AnalyticsHelper.TrackSuccessfulPurchase(bundleConfig, m_pendingPurchase);

		MonoBehaviourSingleton<IAPPlatformManager>.instance.ConsumeProduct(m_pendingPurchase.productId, m_pendingPurchase.purchaseData, OnConsumeSuccess, OnConsumeFailure);
	}

	/// <summary>
	/// The purchase is not consumed on this path; the player is offered a hard restart and the flow
	/// completes.
	/// </summary>
	void OnProvisionFailure(string reason)
	{
		AnalyticsHelper.TrackReceiptFailedPurchase(m_pendingPurchase, reason);

		DialogHelper.DisplayConfirm(new ConfirmDialog.Options
		{
			titleText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseProvisioningFailed", "AlertTitle_"),
			messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseProvisioningFailed", "AlertMessage_", new Dictionary<string, string> { { "error", reason } }),
			acceptButtonCallback = delegate {
				MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.HardRestart());
			}
		});

		Debug.LogError("ProvisionFailure: " + reason);

		OnPurchaseComplete();
	}

	void OnConsumeSuccess()
	{
		OnPurchaseComplete();
	}

	void OnConsumeFailure(string reason)
	{
		string title = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseConsumptionFailed", "AlertTitle_");
		string message = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseConsumptionFailed", "AlertMessage_", new Dictionary<string, string> { { "error", reason } });
		DialogHelper.DisplayAlert(title, message, null);

		Debug.LogError("ConsumeFailure: " + reason);

		OnPurchaseComplete();
	}

	/// <summary>
	/// Clearing m_pendingPurchase before ProcessPendingProvisions is needed, since that method
	/// returns early while a purchase is pending.
	/// </summary>
	void OnPurchaseComplete()
	{
		if (m_pendingPurchase != null && m_pendingPurchase.purchaseCallback != null)
		{
			m_pendingPurchase.purchaseCallback(m_pendingPurchase);
		}

		m_pendingPurchase = null;

		ProcessPendingProvisions();

		// Bundle activation waits for the Kreds manager on web; on other platforms it always runs
		// here.
		if (!PlatformUtil.isWeb || MonoBehaviourSingleton<KongregateKredsManager>.instance.initialized)
		{
			ActivateBundles();
		}
	}

	public List<IAPBundleConfig> GetBundleConfigs()
	{
		List<IAPBundleConfig> bundles = null;

		if (config != null)
		{
			bundles = config.bundles;
		}

		return bundles;
	}

	/// <summary>
	/// Returns the first bundle with a matching name, or null when none matches or no config is
	/// loaded.
	/// </summary>
	public IAPBundleConfig GetBundleConfig(string name)
	{
		IAPBundleConfig bundleConfig = null;

		List<IAPBundleConfig> bundles = GetBundleConfigs();
		if (bundles != null)
		{
			foreach (IAPBundleConfig config in bundles)
			{
				if (config.name == name)
				{
					bundleConfig = config;
					break;
				}
			}
		}

		return bundleConfig;
	}

	public IAPBundleConfig GetBundleConfigByProductId(string productId)
	{
		IAPBundleConfig bundleConfig = null;

		List<IAPBundleConfig> bundles = GetBundleConfigs();
		if (bundles != null)
		{
			foreach (IAPBundleConfig config in bundles)
			{
				if (config.productId == productId)
				{
					bundleConfig = config;
					break;
				}
			}
		}

		return bundleConfig;
	}

	/// <summary>
	/// Null until product data has loaded, and for any product id the store did not return.
	/// </summary>
	public IAPProduct GetProduct(string productId)
	{
		IAPProduct product = null;

		if (m_products != null)
		{
			foreach (IAPProduct config in m_products)
			{
				if (config.productId == productId)
				{
					product = config;
					break;
				}
			}
		}

		return product;
	}

	public bool HasSeenBundle(IAPBundleConfig bundleConfig)
	{
		return MonoBehaviourSingleton<UserManager>.instance.GetFlag(bundleConfig.name + "HasSeen");
	}

	public int GetBundleActivationTime(IAPBundleConfig bundleConfig)
	{
		return MonoBehaviourSingleton<UserManager>.instance.GetTimer(bundleConfig.name + "LastActivation", 0);
	}

	public void SetBundleActivationTime(IAPBundleConfig bundleConfig)
	{
		if (!IsBundleActive(bundleConfig))
		{
			MonoBehaviourSingleton<UserManager>.instance.SetTimer(bundleConfig.name + "LastActivation", MonoBehaviourSingleton<TimeManager>.instance.serverTime);
		}
	}

	/// <summary>
	/// Non-flash bundles expire only with a recorded activation and a positive timer, e.g. timer
	/// 86400 and 90000 seconds elapsed is expired; flash offers expire once seen.
	/// </summary>
	public bool HasBundleExpired(IAPBundleConfig bundleConfig)
	{
		bool expired = false;

		if (bundleConfig.flashOffer == false)
		{
			int activationTimestamp = GetBundleActivationTime(bundleConfig);
			if (activationTimestamp > 0)
			{
				int timeElapsed = TimeHelper.GetTimeElapsedSinceEvent(activationTimestamp);
				if (bundleConfig.expirationTimer > 0 && timeElapsed >= bundleConfig.expirationTimer)
				{
					expired = true;
				}
			}
		}
		else
		{
			// flash offer expire once seen
			expired = HasSeenBundle(bundleConfig);
		}


		return expired;
	}

	/// <summary>
	/// In the editor, store availability is assumed; elsewhere the store must have returned the
	/// product. Prerequisites must hold in both cases.
	/// </summary>
	public bool IsBundleActive(IAPBundleConfig bundleConfig)
	{
		bool active = PlatformUtil.isEditor ? true : GetProduct(bundleConfig.productId) != null;

		if (active)
		{
			active = PrerequisiteHelper.CheckPrerequisites(bundleConfig.prereqs);
		}

		return active;
	}

	public List<IAPBundleConfig> GetActiveBundleConfigs()
	{
		List<IAPBundleConfig> activeBundleConfigs = new List<IAPBundleConfig>();

		List<IAPBundleConfig> bundleConfigs = GetBundleConfigs();
		if (bundleConfigs != null)
		{
			foreach (IAPBundleConfig bundleConfig in bundleConfigs)
			{
				if (IsBundleActive(bundleConfig))
				{
					activeBundleConfigs.Add(bundleConfig);
				}
			}
		}

		return activeBundleConfigs;
	}

	/// <summary>
	/// Checks the suggested flag and prerequisites only, not whether the store has the product.
	/// </summary>
	public bool IsSuggestedIAPBundle(string name)
	{
		bool isSuggested = false;
		IAPBundleConfig bundleConfig = GetBundleConfig(name);
		if (bundleConfig != null && bundleConfig.isSuggested && PrerequisiteHelper.CheckPrerequisites(bundleConfig.prereqs))
		{
			isSuggested = true;
		}

		return isSuggested;
	}

	/// <summary>
	/// Only flash offers qualify, and only while active.
	/// </summary>
	public bool IsBundleEligibleForShopSale(IAPBundleConfig bundleConfig)
	{
		bool eligible = false;

		if (bundleConfig.flashOffer == true)
		{
			eligible = IsBundleActive(bundleConfig);
		}

		return eligible;
	}

	public void OnFlashBundleImpression(IAPBundleConfig bundleConfig)
	{
		if (bundleConfig.flashOffer == true && !HasSeenBundle(bundleConfig))
		{
			MonoBehaviourSingleton<UserManager>.instance.SetFlag(bundleConfig.name + "HasSeen", true);
		}
	}

	/// <summary>
	/// The seen flag is set only for bundles with a welcome screen; the impression is stamped with
	/// device time, not server time.
	/// </summary>
	public void OnWelcomeScreenImpression(IAPBundleConfig bundleConfig)
	{
		if (!String.IsNullOrEmpty(bundleConfig.welcomeScreen) && !HasSeenBundle(bundleConfig))
		{
			MonoBehaviourSingleton<UserManager>.instance.SetFlag(bundleConfig.name + "HasSeen", true);
		}

		if (!String.IsNullOrEmpty(bundleConfig.welcomeScreen))
		{
			int deviceTimeStamp = TimeUtil.GetDeviceTime();
			MonoBehaviourSingleton<UserManager>.instance.SetTimer(bundleConfig.name + "LastImpression", deviceTimeStamp);
		}

	}

	/// <summary>
	/// Elapsed time is measured from the later of the last purchase and the given activation, or
	/// from activation if there was no purchase.
	/// </summary>
	public bool AreReactivationRequirementsMet(IAPBundleConfig bundleConfig, int lastActivationTimestamp)
	{
		bool reactivationRequirementsMet = false;
		int mostRecentPurchase = MonoBehaviourSingleton<UserManager>.instance.GetTimer("MostRecentPurchaseTime", 0);
		int mostRecentTimestamp = mostRecentPurchase == 0 ? lastActivationTimestamp : mostRecentPurchase < lastActivationTimestamp ? lastActivationTimestamp : mostRecentPurchase;
		int timeSinceActivation = TimeHelper.GetTimeElapsedSinceEvent(mostRecentTimestamp);
		// Random extra wait between 0 and the buffer, e.g. buffer 600 and value 0.5 gives 300, so
		// a requirement of 3600 needs 3900 seconds elapsed.
		int random = System.Convert.ToInt32(UnityEngine.Random.value * bundleConfig.requiredTimeSincePurchaseOrPackActivationRandomizedBuffer);

		if (bundleConfig.requiredTimeSincePurchaseOrPackActivation + random <= timeSinceActivation)
		{
			reactivationRequirementsMet = true;
		}

		return reactivationRequirementsMet;
	}

	/// <summary>
	/// True only for inactive bundles whose prerequisites hold.
	/// </summary>
	public bool IsBundleEligibleForActivation(IAPBundleConfig bundleConfig)
	{
		bool eligible = false;

		if (!IsBundleActive(bundleConfig))
		{
			bool prereqsMet = PrerequisiteHelper.CheckPrerequisites(bundleConfig.prereqs);
			if (prereqsMet)
			{
				eligible = prereqsMet;
			}
		}

		return eligible;
	}

	/// <summary>
	/// Records a server-time activation stamp for each eligible bundle.
	/// </summary>
	public void ActivateBundles(bool canShowInterstitial = false)
	{
		List<IAPBundleConfig> activatedBundleConfigs = new List<IAPBundleConfig>();
		List<IAPBundleConfig> bundleConfigs = GetBundleConfigs();
		if (bundleConfigs != null)
		{
			foreach (IAPBundleConfig bundleConfig in bundleConfigs)
			{
				bool isBundleActive = IsBundleActive(bundleConfig);
				if (!isBundleActive && IsBundleEligibleForActivation(bundleConfig))
				{
					SetBundleActivationTime(bundleConfig);
					activatedBundleConfigs.Add(bundleConfig);
				}
			}
		}
	}
}
