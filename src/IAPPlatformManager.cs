using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alvedex;

/// <summary>
/// Store layer under IAPManager: the platform store on Android and iPhone, the Kongregate Kreds
/// checkout (through KongregateKredsManager) on web. Other platforms have no store.
/// </summary>
public class IAPPlatformManager : MonoBehaviourSingleton<IAPPlatformManager>
{
	private const string NO_STORE = "No store on this platform";

	private Queue<IAPPurchase> m_unprovisionedPurchases = new Queue<IAPPurchase>();
	private string[] m_requestedProductIds;
	private Action<List<IAPProduct>> m_requestSuccess;
	private Action<string> m_requestFailure;
	private Action<string, string> m_purchaseSuccess;
	private Action<string> m_purchaseFailure;

	private bool isStore
	{
		get { return PlatformUtil.isAndroid || PlatformUtil.isIPhone; }
	}

	public IEnumerator Initialize()
	{
		if (PlatformUtil.isWeb)
		{
			// Kreds results arrive as KongregateKredsManager's events; it finishes initializing once
			// the Kongregate API is loaded and the product list has been answered.
			KongregateKredsManager.productListReceivedEvent += OnKredsProductListReceived;
			KongregateKredsManager.productListRequestFailedEvent += OnKredsProductListRequestFailed;
			KongregateKredsManager.purchaseSuccessfulEvent += OnKredsPurchaseSuccessful;
			KongregateKredsManager.purchaseFailedEvent += OnKredsPurchaseFailed;
			KongregateKredsManager.unusedProductListReceivedEvent += OnKredsUnusedProductListReceived;

			KongregateKredsManager kreds = MonoBehaviourSingleton<KongregateKredsManager>.instance;
			kreds.StartCoroutine(kreds.Initialize());
		}
		else if (isStore)
		{
			// Purchases paid in an earlier session but never consumed still need their rewards.
			foreach (string[] purchase in StoreStandIn.GetUnconsumedPurchases())
			{
				m_unprovisionedPurchases.Enqueue(new IAPPurchase { productId = purchase[0], purchaseData = purchase[1], validationCode = purchase[2] });
			}
		}

		yield return null;
	}

	private void OnDestroy()
	{
		KongregateKredsManager.productListReceivedEvent -= OnKredsProductListReceived;
		KongregateKredsManager.productListRequestFailedEvent -= OnKredsProductListRequestFailed;
		KongregateKredsManager.purchaseSuccessfulEvent -= OnKredsPurchaseSuccessful;
		KongregateKredsManager.purchaseFailedEvent -= OnKredsPurchaseFailed;
		KongregateKredsManager.unusedProductListReceivedEvent -= OnKredsUnusedProductListReceived;
	}

	public void RequestProductData(string[] productIds, Action<List<IAPProduct>> onSuccess, Action<string> onFailure)
	{
		if (PlatformUtil.isWeb)
		{
			m_requestedProductIds = productIds;
			m_requestSuccess = onSuccess;
			m_requestFailure = onFailure;
			MonoBehaviourSingleton<KongregateKredsManager>.instance.RequestProductData(productIds);
		}
		else if (isStore)
		{
			List<IAPProduct> products = new List<IAPProduct>();
			foreach (Dictionary<string, string> product in StoreStandIn.QueryProducts(productIds))
			{
				products.Add(new IAPProduct(product));
			}
			onSuccess(products);
		}
		else
		{
			onFailure(NO_STORE);
		}
	}

	/// <summary>
	/// The queue stays the same object, so purchases found later (Kreds answers asynchronously)
	/// reach whoever holds it.
	/// </summary>
	public Queue<IAPPurchase> GetUnprovisionedPurchases()
	{
		return m_unprovisionedPurchases;
	}

	public void PurchaseProduct(IAPBundleConfig bundle, Action<string, string> onSuccess, Action<string> onFailure)
	{
		if (PlatformUtil.isWeb)
		{
			m_purchaseSuccess = onSuccess;
			m_purchaseFailure = onFailure;
			MonoBehaviourSingleton<KongregateKredsManager>.instance.PurchaseProduct(bundle.productId);
		}
		else if (isStore)
		{
			StoreStandIn.Purchase(bundle.productId, onSuccess, onFailure);
		}
		else
		{
			onFailure(NO_STORE);
		}
	}

	/// <summary>
	/// Has the purchase checked before its rewards are granted: by the Kongregate server on web, by
	/// PlayFab's Google Play receipt validation on Android, by the presence of the store's signed
	/// receipt on iPhone.
	/// </summary>
	public void ProvisionRewards(IAPBundleConfig bundle, IAPPurchase purchase, UnityAction<bool, Dictionary<string, object>> callback)
	{
		if (PlatformUtil.isWeb)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> { { "identifier", purchase.productId } };
			MonoBehaviourSingleton<KongregateKredsManager>.instance.ProvisionRewards(parameters, callback);
		}
		else if (PlatformUtil.isAndroid)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "rm", 0 },
				{ "pd", purchase.purchaseData ?? string.Empty },
				{ "vc", purchase.validationCode ?? string.Empty }
			};
			MonoBehaviourSingleton<PlayFabManager>.instance.ValidateGooglePlayPurchase(parameters,
				() => callback(true, null),
				() => callback(false, new Dictionary<string, object> { { "ErrorMessage", "Receipt validation failed" } }));
		}
		else if (PlatformUtil.isIPhone && !string.IsNullOrEmpty(purchase.validationCode))
		{
			callback(true, null);
		}
		else
		{
			callback(false, new Dictionary<string, object> { { "ErrorMessage", "Receipt validation failed" } });
		}
	}

	public void ConsumeProduct(string productId, string purchaseData, Action onSuccess, Action<string> onFailure)
	{
		// Kreds purchases are used up by the server when their rewards are provisioned.
		if (PlatformUtil.isWeb || (isStore && StoreStandIn.Consume(purchaseData)))
		{
			onSuccess();
		}
		else
		{
			onFailure("Purchase of " + productId + " not found");
		}
	}

	private void OnKredsProductListReceived(List<KongregateProduct> kongregateProducts)
	{
		List<IAPProduct> products = new List<IAPProduct>();
		foreach (KongregateProduct product in kongregateProducts)
		{
			if (m_requestedProductIds != null && Array.IndexOf(m_requestedProductIds, product.identifier) >= 0)
			{
				products.Add(new IAPProduct(product.ToDictionary()));
			}
		}

		if (m_requestSuccess != null)
		{
			m_requestSuccess(products);
		}

		// Kreds items bought but never provisioned are looked up once the product list is known.
		MonoBehaviourSingleton<KongregateKredsManager>.instance.RequestUnusedProductData();
	}

	private void OnKredsProductListRequestFailed(string error)
	{
		if (m_requestFailure != null)
		{
			m_requestFailure(error);
		}
	}

	private void OnKredsPurchaseSuccessful(string purchaseData)
	{
		if (m_purchaseSuccess != null)
		{
			m_purchaseSuccess(string.Empty, purchaseData);
		}
	}

	private void OnKredsPurchaseFailed(string error)
	{
		if (m_purchaseFailure != null)
		{
			m_purchaseFailure(error);
		}
	}

	private void OnKredsUnusedProductListReceived(List<KongregateProduct> unusedProducts)
	{
		foreach (KongregateProduct product in unusedProducts)
		{
			if (product != null)
			{
				m_unprovisionedPurchases.Enqueue(new IAPPurchase { productId = product.identifier });
			}
		}

		MonoBehaviourSingleton<IAPManager>.instance.ProcessPendingProvisions();
	}
}
