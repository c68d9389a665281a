using System;
using System.Collections.Generic;

/// <summary>
/// One in-app purchase bundle from config/iap: the store product and the rewards it grants.
/// </summary>
[Serializable]
public class IAPBundleConfig
{
	public string name;
	public string productId;
	public string analyticsType;
	public int discount;
	public List<RewardConfig> rewards;
	public List<Dictionary<string, object>> prereqs;
	public bool isSuggested;
	public bool flashOffer;
	public int expirationTimer;
	public string welcomeScreen;
	public int requiredTimeSincePurchaseOrPackActivation;
	public int requiredTimeSincePurchaseOrPackActivationRandomizedBuffer;
}
