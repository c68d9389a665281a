/// <summary>
/// One store purchase on its way from payment to provisioning.
/// </summary>
public class IAPPurchase
{
	public string productId;
	public string context;
	public IAPManager.IAPPurchaseDelegate purchaseCallback;
	public string validationCode;
	public string purchaseData;
}
