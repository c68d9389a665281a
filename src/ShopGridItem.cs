/*
 * Fills the card from a ShopItemConfig and keeps the price and the buy button in step with the
 * purchase state. Populate sets the fixed texts, and RefreshState sets the price and whether
 * buying is allowed. A click sets purchasing, notifies purchaseStartCallbacks and hands the config
 * to ShopManager. OnPurchaseDone then clears the flag, fires purchaseCompleteCallbacks only on
 * success and redraws. The card has no Update, so callers must call RefreshState again when
 * resources or store state change.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// Card for one shop item: icon, name, description, price and the buy button that purchases it
/// through ShopManager.
/// </summary>
public class ShopGridItem : MonoBehaviour
{
	public delegate void ShopGridItemDelegate(ShopGridItem gridItem);

	public event ShopGridItemDelegate purchaseStartCallbacks;
	public event ShopGridItemDelegate purchaseCompleteCallbacks;

	[SerializeField]
	Image m_icon = null;
	[SerializeField]
	Text m_nameText = null;
	[SerializeField]
	Text m_descriptionText = null;
	[SerializeField]
	Text m_priceText = null;
	[SerializeField]
	Button m_buyButton = null;

	public ShopItemConfig shopItemConfig { get; private set; }

	public bool purchasing { get; private set; }

	public void Populate(ShopItemConfig itemConfig, bool isOnTabPage)
	{
		shopItemConfig = itemConfig;

		if (itemConfig != null)
		{
			if (m_icon != null)
			{
				m_icon.sprite = SpriteManager.instance.GetSprite("shop_" + itemConfig.name);
			}

			if (m_nameText != null)
			{
				m_nameText.text = LocalizationManager.instance.GetText("ShopItemName_" + itemConfig.name);
			}

			if (m_descriptionText != null)
			{
				m_descriptionText.text = LocalizationManager.instance.GetText("ShopItemDescription_" + itemConfig.name);
			}
		}

		RefreshState(isOnTabPage);
	}

	public void RefreshState(bool isOnTabPage)
	{
		// Populate with a null config also ends here and leaves the earlier texts and button state
		// in place.
		if (shopItemConfig == null)
		{
			return;
		}

		bool canBuy = !purchasing;

		if (shopItemConfig.purchaseType == ShopItemPurchaseType.IAP)
		{
			IAPManager iapManager = MonoBehaviourSingleton<IAPManager>.instance;
			IAPBundleConfig bundleConfig = iapManager.GetBundleConfig(shopItemConfig.iapBundleName);
			IAPProduct product = bundleConfig != null ? iapManager.GetProduct(bundleConfig.productId) : null;
			// Any pending IAP purchase disables every IAP card, not only the one being bought. An
			// unknown bundle or product shows an empty price.
			canBuy = canBuy && !iapManager.HasPendingPurchase();

			if (m_priceText != null)
			{
				m_priceText.text = product != null && product.price != null ? product.price : string.Empty;
			}
		}
		else
		{
			canBuy = canBuy && ResourceManager.instance.HasResourceAmount(shopItemConfig.resourceType, shopItemConfig.resourceCost);

			if (m_priceText != null)
			{
				m_priceText.text = BigIntegerUtil.Abbreviate(shopItemConfig.resourceCost, 3, true) + " " + LocalizationManager.instance.GetText("ResourceName_" + shopItemConfig.resourceType);
			}
		}

		if (m_buyButton != null)
		{
			m_buyButton.interactable = canBuy;
		}
	}

	/// <summary>
	/// Bound to the buy button.
	/// </summary>
	public void OnBuyButtonClick()
	{
		if (purchasing || shopItemConfig == null)
		{
			return;
		}

		// Setting the flag first disables the button through RefreshState and makes further clicks
		// return early until OnPurchaseDone runs.
		purchasing = true;
		RefreshState(false);

		if (purchaseStartCallbacks != null)
		{
			purchaseStartCallbacks(this);
		}

		ShopManager.instance.PurchaseShopItem(shopItemConfig, OnPurchaseDone);
	}

	private void OnPurchaseDone(bool success)
	{
		purchasing = false;

		// A refused or failed purchase only re-enables the card; the completion callbacks are for
		// items actually bought.
		if (success && purchaseCompleteCallbacks != null)
		{
			purchaseCompleteCallbacks(this);
		}

		// The callback may arrive after the card is destroyed. Unity's null check on this then
		// skips the redraw, though the callbacks above still run.
		if (this)
		{
			RefreshState(false);
		}
	}
}
