/*
 * Fills the shop page with a featured item and a grid of active shop items, and keeps their state
 * current. Populate waits for ShopManager to initialize, then rebuilds the grid. RefreshItems runs
 * once per second from Update, on unstack, when this page becomes selected in the DialogGrid
 * scroll snap, and after each purchase. It re-populates the featured slot only when the featured
 * config changes, and destroys grid entries that became inactive or now match the featured item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class ShopDialog : BaseDialog, IEnumeratorPopulate
{
	const float REFRESH_INTERVAL = 1.0f;

	static public ShopDialog instance
    {
        get;
        private set;
    }

	[SerializeField]
	ShopGridItem featuredGridItem;
	[SerializeField]
	GridLayoutGroup itemsGridLayout;
	[SerializeField]
	ShopGridItem itemGridItem;

	// Properties
	public float lastRefreshTime
	{
		get;
		private set;
	}

	// Unity methods
	protected override void Awake()
	{
		base.Awake();

		// The first ShopDialog keeps instance. Later ones still run but only log a warning.
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple " + this.GetType().Name + " instances detected.");
		}

		// The subscription is undone in OnDestroy under the same check.
		if (DialogGrid.instance && DialogGrid.instance.scrollRectSnap)
		{
			DialogGrid.instance.scrollRectSnap.onIndexChangedCallbacks += OnDialogGridIndexChanged;
		}
	}

	void Update()
	{
		if (GameManager.IsReady())
		{
			float now = Time.realtimeSinceStartup;
			if (now > lastRefreshTime + REFRESH_INTERVAL)
			{
				RefreshItems();
				lastRefreshTime = now;
			}
		}
	}

	void OnDestroy()
	{
		if (DialogGrid.instance && DialogGrid.instance.scrollRectSnap)
		{
			DialogGrid.instance.scrollRectSnap.onIndexChangedCallbacks -= OnDialogGridIndexChanged;
		}
	}

	public override void OnUnstack(bool refreshDialog = false)
	{
		RefreshItems();
	}

	/// <summary>
	/// Yields one frame at a time until ShopManager.initialized, so it can start before the shop
	/// config is loaded.
	/// </summary>
	public IEnumerator Populate()
	{
		while (ShopManager.instance.initialized == false)
		{
			yield return null;
		}

		PopulateItems();

		yield return null;
	}
	
	void PopulateItems()
	{
		if (itemsGridLayout != null)
		{
			// Existing children are destroyed first, so repeated calls rebuild the grid instead of
			// duplicating items.
			GameObjectUtil.DestroyChildren(itemsGridLayout.gameObject);

			ShopItemConfig featuredShopItemConfig = null;
			if (featuredGridItem)
			{
				featuredShopItemConfig = ShopManager.instance.GetFeaturedShopItemConfig();
				if (featuredShopItemConfig != null)
				{
					featuredGridItem.Populate(featuredShopItemConfig, false);
					featuredGridItem.gameObject.SetActive(true);
				}
				else
				{
					featuredGridItem.gameObject.SetActive(false);
				}
			}

			List<ShopItemConfig> shopItemConfigs = ShopManager.instance.GetActiveShopItemConfigs();
			if (shopItemConfigs != null)
			{
				// Add remaining items, skipping the featured one
				foreach (ShopItemConfig shopItemConfig in shopItemConfigs)
				{
					// Compares by reference. With no featured config the value stays null, so no
					// entry is skipped.
					if (shopItemConfig != featuredShopItemConfig)
					{
						AddGridItem(shopItemConfig);
					}
				}
			}
		}

		RefreshItems();
	}

	void RefreshItems()
	{
		// True only when this dialog is the selected page of the DialogGrid snap; it is passed to
		// every item's RefreshState or Populate.
		bool isOnTabPage = GameManager.IsReady() && DialogGrid.instance && DialogGrid.instance.scrollRectSnap && DialogGrid.instance.scrollRectSnap.selectedDialog == this;
		
		ShopItemConfig featuredShopItemConfig = null;
		if (featuredGridItem)
		{
			featuredShopItemConfig = ShopManager.instance.GetFeaturedShopItemConfig();
			if (featuredShopItemConfig != null)
			{
				if (featuredGridItem.shopItemConfig == featuredShopItemConfig)
				{
					featuredGridItem.RefreshState(isOnTabPage);
				}
				else
				{
					featuredGridItem.Populate(featuredShopItemConfig, isOnTabPage);
				}
				featuredGridItem.gameObject.SetActive(true);
			}
			else
			{
				featuredGridItem.gameObject.SetActive(false);
			}
		}

		if (itemsGridLayout)
		{
			// Passing true also returns inactive children.
			ShopGridItem[] gridItems = itemsGridLayout.gameObject.GetComponentsInChildren<ShopGridItem>(true);
			foreach (ShopGridItem gridItem in gridItems)
			{
				if (ShopManager.instance.IsShopItemActive(gridItem.shopItemConfig))
				{
					if (gridItem.shopItemConfig != featuredShopItemConfig)
					{
						gridItem.RefreshState(isOnTabPage);
					}
					else
					{
						// Destroy since the list item was populated with the featured item, when we switched to a new shop item list.
						Destroy(gridItem.gameObject);
					}
				}
				else
				{
					// Destroy closed/unlocked windfalls
					Destroy(gridItem.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Clones the itemGridItem template under the grid and hooks the purchase callbacks. Does
	/// nothing if the config, grid or template is null.
	/// </summary>
	void AddGridItem(ShopItemConfig itemConfig)
	{
		if (itemConfig != null && itemsGridLayout != null && itemGridItem != null)
		{
			GameObject gridItemGO = UIUtil.AddChild(itemsGridLayout.gameObject, itemGridItem.gameObject, false);
			ShopGridItem gridItem = gridItemGO.GetComponent<ShopGridItem>();
			gridItem.Populate(itemConfig, false);
			gridItem.purchaseStartCallbacks += OnPurchaseItemStart;
			gridItem.purchaseCompleteCallbacks += OnPurchaseItemComplete;
		}
	}

	void OnDialogGridIndexChanged(int index)
	{
		if (DialogGrid.instance && DialogGrid.instance.scrollRectSnap && DialogGrid.instance.scrollRectSnap.selectedDialog == this)
		{
			RefreshItems();
			// Restarts the timer so Update does not refresh again within the next second.
			lastRefreshTime = Time.realtimeSinceStartup;
		}
	}

	void OnPurchaseItemStart(ShopGridItem gridItem)
	{
	}

	void OnPurchaseItemComplete(ShopGridItem gridItem)
	{
		// Sets the base field m_refreshDialogOnBack, then refreshes at once instead of waiting for
		// the next Update tick.
		m_refreshDialogOnBack = true;
		AudioManager.instance.Play("purchase_upgrade", false);
		RefreshItems();
	}
}
