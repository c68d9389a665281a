/// <summary>
/// How a shop item is bought: with an in-game resource, or through an in-app purchase bundle.
/// </summary>
public enum ShopItemPurchaseType
{
	Resource,
	IAP
}
