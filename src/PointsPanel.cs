/*
 * Redraws the three resource labels and the buy-amount label from ResourceManager every frame once
 * GameManager is ready, so nothing needs to push updates to this panel. The first instance to wake
 * becomes the static instance and clears it when destroyed; later copies only log a warning and
 * keep running. Awake wires the buy-amount click to ResourceManager.ChangeBuyAmount, and the next
 * Update shows the new amount.
 */
using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The top bar: Points, Premium and Prestige, the ad button and the buy-amount button, which cycles
/// ResourceManager's buy amount (1, 10, 25, 100, MAX).
/// </summary>
public class PointsPanel : MonoBehaviour
{
	public static PointsPanel instance { get; private set; }

	public Text pointsLabel;
	public Text premiumLabel;
	public Text prestigeLabel;
	public AdButton adButton;
	public Button buyAmountButton;
	public Text buyAmountLabel;

	/// <summary>
	/// Reused on every frame to pass the amount to GetText, so Refresh builds no new dictionary
	/// each frame.
	/// </summary>
	private Dictionary<string, string> m_cachedBuyAmountReplacements = new Dictionary<string, string>();

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple PointsPanel detected.");
		}

		if (buyAmountButton != null)
		{
			buyAmountButton.onClick.AddListener(OnBuyAmountClick);
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		if (GameManager.IsReady())
		{
			Refresh();
		}
	}

	private void Refresh()
	{
		if (pointsLabel != null)
		{
			pointsLabel.text = "$" + BigIntegerUtil.Abbreviate(ResourceManager.instance.GetResource(ResourceType.POINTS), 3, true);
		}
		if (premiumLabel != null)
		{
			premiumLabel.text = BigIntegerUtil.Abbreviate(ResourceManager.instance.GetResource(ResourceType.PREMIUM), 3, true);
		}
		if (prestigeLabel != null)
		{
			prestigeLabel.text = BigIntegerUtil.Abbreviate(ResourceManager.instance.GetResource(ResourceType.PRESTIGE), 3, true);
		}
		if (buyAmountLabel != null)
		{
			int buyAmount = ResourceManager.instance.buyAmount;
			m_cachedBuyAmountReplacements["amount"] = buyAmount.ToString();
			// BUY_MAX is checked first, so its raw value never shows in the buy_amount text.
			buyAmountLabel.text = (buyAmount == ResourceManager.BUY_MAX)
				? LocalizationManager.instance.GetText("buy_amount_max")
				: LocalizationManager.instance.GetText("buy_amount", m_cachedBuyAmountReplacements);
		}
	}

	public void OnBuyAmountClick()
	{
		ResourceManager.instance.ChangeBuyAmount();
	}

	public void ToggleAd(bool show)
	{
		if (adButton != null)
		{
			adButton.gameObject.SetActive(show);
		}
	}

	public void ToggleBuyAmount(bool show)
	{
		if (buyAmountButton != null)
		{
			buyAmountButton.gameObject.SetActive(show);
		}
	}
}
