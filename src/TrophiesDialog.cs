using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the trophies dialog.
/// </summary>
public class TrophiesDialog : BaseDialog
{
	public Text trophyCount;
	public Text premiumCurrencyAmount;
	public GameObject trophiesGridItemPrefab;
	public GridLayoutGroup trophiesGridItemLayout;

	/// <summary>
	/// Setup on start.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// Refresh only runs on manager updates; the first fill happens through Populate.
		TrophyManager.instance.trophiesUpdatedCallbacks += Refresh;
	}

	/// <summary>
	/// Perform any cleanup.
	/// </summary>
	protected void OnDestroy()
	{
		// Mirrors the Start subscription so a destroyed dialog is not refreshed.
		TrophyManager.instance.trophiesUpdatedCallbacks -= Refresh;
	}

	/// <summary>
	/// Populate the dialog.
	/// </summary>
	public void Populate()
	{
		Refresh();
	}

	/// <summary>
	/// Refreshes the dialog.
	/// </summary>
	private void Refresh()
	{
		RefreshHeaderPanel();
		RefreshTrophiesPanel();
	}

	/// <summary>
	/// Refreshes the header panel.
	/// </summary>
	private void RefreshHeaderPanel()
	{
		// Set the trophy count
		if (trophyCount != null)
		{
			var args = new Dictionary<string, string>();
			args.Add("current", TrophyManager.instance.currTrophies.ToString());
			args.Add("max", TrophyManager.instance.maxTrophies.ToString());
			// Shown as current against max, for example 4 of 20 trophies.
			trophyCount.text = LocalizationManager.instance.GetText("TrophyCount", args);
		}

		// Set the premium currency amount
		if(premiumCurrencyAmount != null)
		{
			BigInteger amount = ResourceManager.instance.GetResource("Premium");
			// Abbreviated with a precision argument of 3, so large balances stay short in the
			// header.
			premiumCurrencyAmount.text = BigIntegerUtil.Abbreviate(amount, 3, true);
		}
	}

	/// <summary>
	/// Refreshes the trophies panel.
	/// </summary>
	private void RefreshTrophiesPanel()
	{
		// Check for null conditions
		if (trophiesGridItemPrefab == null || trophiesGridItemLayout == null)
		{
			return;
		}

		// Check if the number of sibling has changed (need to be rebuilt) or just being refreshed
		if (trophiesGridItemLayout.transform.childCount == 0)
		{
			// An empty grid means a first build; after that, existing items are refreshed in place
			// and never rebuilt.
			var trophyEntries = TrophyManager.instance.GetAllTrophyEntries();
			if (trophyEntries != null)
			{
				foreach (TrophyEntry trophyEntry in trophyEntries.Values)
				{
					var childGameObject = UIUtil.AddChild(trophiesGridItemLayout.gameObject, trophiesGridItemPrefab, false);

					var trophyGridItem = childGameObject.GetComponent<TrophiesGridItem>();
					if (trophyGridItem != null)
					{
						trophyGridItem.Populate(trophyEntry);
					}
				}
			}
		}
		else
		{
			// Items are refreshed, not recreated, so trophies added after the first build do not
			// appear.
			var gridItems = trophiesGridItemLayout.gameObject.GetComponentsInChildren<TrophiesGridItem>();
			if (gridItems != null)
			{
				foreach (var gridItem in gridItems)
				{
					gridItem.Refresh();
				}
			}
		}
	}
}
