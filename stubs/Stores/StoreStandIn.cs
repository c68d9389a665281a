// Stand-in for the platform stores' billing (Google Play on Android, the App Store on iPhone) and
// for the Kongregate Kreds checkout on web. Every purchase is refused as UNPAID; only a test's own
// call (setting approveNextPurchase) makes the next purchase pay.
using System;
using System.Collections.Generic;

public static class StoreStandIn
{
	public const string UNPAID = "UNPAID";

	/// <summary>
	/// Set only by tests: the next purchase on any store is paid, then the flag clears.
	/// </summary>
	public static bool approveNextPurchase = false;

	// Paid purchases not yet consumed, keyed by purchase data (the receipt).
	private static Dictionary<string, string> s_unconsumed = new Dictionary<string, string>();
	private static Dictionary<string, string> s_signatures = new Dictionary<string, string>();

	/// <summary>
	/// The store lists every requested product.
	/// </summary>
	public static List<Dictionary<string, string>> QueryProducts(string[] productIds)
	{
		List<Dictionary<string, string>> products = new List<Dictionary<string, string>>();
		foreach (string productId in productIds)
		{
			products.Add(new Dictionary<string, string> { { "identifier", productId }, { "price", "0.99" } });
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
		s_unconsumed[receipt] = productId;
		s_signatures[receipt] = signature;
		onPaid(signature, receipt);
	}

	/// <summary>
	/// Paid purchases that were never consumed, as (productId, receipt, signature).
	/// </summary>
	public static List<string[]> GetUnconsumedPurchases()
	{
		List<string[]> purchases = new List<string[]>();
		foreach (KeyValuePair<string, string> purchase in s_unconsumed)
		{
			purchases.Add(new string[] { purchase.Value, purchase.Key, s_signatures[purchase.Key] });
		}
		return purchases;
	}

	public static bool Consume(string receipt)
	{
		s_signatures.Remove(receipt ?? string.Empty);
		return s_unconsumed.Remove(receipt ?? string.Empty);
	}

	/// <summary>
	/// The Kreds checkout page (kongregate.mtx.purchaseItems): answers "SUCCESS" or "FAIL".
	/// </summary>
	public static string KredsPurchaseItems(string identifier)
	{
		return TakeApproval() ? "SUCCESS" : "FAIL";
	}

	private static bool TakeApproval()
	{
		bool approved = approveNextPurchase;
		approveNextPurchase = false;
		return approved;
	}
}
