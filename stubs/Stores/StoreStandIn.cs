// Stand-in for the platform stores' billing (Google Play on Android, the App Store on iPhone) and
// for the Kongregate Kreds checkout on web. The platform stores list each product at the price their
// catalogue data/server/store_products.json gives it (product id: price). Every purchase is refused
// as UNPAID; only a test's own call (setting approveNextPurchase) makes the next purchase pay; a paid
// Google Play or Kreds product is also recorded with the PlayFab server stand-in, whose receipt checks
// then accept it once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using Kongregate.Api;

public static class StoreStandIn
{
	public const string UNPAID = "UNPAID";

	/// <summary>
	/// Set only by tests: the next purchase on any store is paid, then the flag clears.
	/// </summary>
	public static bool approveNextPurchase = false;

	// Paid purchases not yet consumed, as (productId, receipt, signature), keyed by purchase data (the receipt).
	private static Dictionary<string, string[]> s_unconsumed = new Dictionary<string, string[]>();

	/// <summary>
	/// The store lists the requested products its catalogue holds, each at its catalogue price.
	/// </summary>
	public static List<Dictionary<string, string>> QueryProducts(string[] productIds)
	{
		string catalogue = File.ReadAllText(Path.Combine(DataFolder.path, "server", "store_products.json"));
		Dictionary<string, string> prices = JsonConvert.DeserializeObject<Dictionary<string, string>>(catalogue);
		List<Dictionary<string, string>> products = new List<Dictionary<string, string>>();
		foreach (string productId in productIds)
		{
			string price;
			if (prices.TryGetValue(productId, out price))
			{
				products.Add(new Dictionary<string, string> { { "identifier", productId }, { "price", price } });
			}
		}
		return products;
	}

	/// <summary>
	/// Asks the store to charge for a product: onPaid(signature, receipt) or onFailed(reason).
	/// </summary>
	public static void Purchase(string productId, Action<string, string> onPaid, Action<string> onFailed)
	{
		if (!TakeApproval())
		{
			onFailed(UNPAID);
			return;
		}

		string receipt = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + Guid.NewGuid().ToString("N") + "\"}";
		string signature = Guid.NewGuid().ToString("N");
		// Only Google Play receipts are checked by the server; App Store receipts are checked on the device.
		if (Application.platform == RuntimePlatform.Android)
		{
			PlayFab.PlayFabServer.paidProductIds.Add(productId);
		}
		s_unconsumed[receipt] = new string[] { productId, receipt, signature };
		onPaid(signature, receipt);
	}

	/// <summary>
	/// Paid purchases that were never consumed, as (productId, receipt, signature).
	/// </summary>
	public static List<string[]> GetUnconsumedPurchases()
	{
		return new List<string[]>(s_unconsumed.Values);
	}

	public static bool Consume(string receipt)
	{
		return s_unconsumed.Remove(receipt ?? string.Empty);
	}

	[ModuleInitializer]
	internal static void ListenToPage()
	{
		Application.externalEvalListeners += OnPageScript;
	}

	/// <summary>
	/// The Kreds checkout page: a kongregate.mtx.purchaseItems script is answered, on a later frame,
	/// with SendMessage('KongregateKredsManager', 'OnPurchaseProductResult', 'SUCCESS' | 'FAIL').
	/// </summary>
	private static void OnPageScript(string script)
	{
		if (!script.Contains("kongregate.mtx.purchaseItems("))
		{
			return;
		}

		string status = "FAIL";
		Match identifier = Regex.Match(script, @"purchaseItems\(\['([^']*)'\]");
		if (identifier.Success && TakeApproval())
		{
			// The Kongregate server now holds the paid item until it is provisioned.
			PlayFab.PlayFabServer.paidProductIds.Add(identifier.Groups[1].Value);
			status = "SUCCESS";
		}
		KongregateDispatcher.Post(() =>
		{
			GameObject kredsManager = GameObject.Find("KongregateKredsManager");
			if (kredsManager != null)
			{
				kredsManager.SendMessage("OnPurchaseProductResult", status);
			}
		});
	}

	private static bool TakeApproval()
	{
		bool approved = approveNextPurchase;
		approveNextPurchase = false;
		return approved;
	}
}
