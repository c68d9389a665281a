using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// Base of grid items bought with one resource; the cost members name the price, so the grid can
/// sort by affordability, then cost, then name.
/// </summary>
public abstract class PurchasableGridItem : MonoBehaviour
{
	public Image icon;

	public bool CanPurchase()
	{
		return MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount(GetCostType(), GetCostAmount());
	}

	public abstract BigInteger GetCostAmount();

	public abstract string GetCostType();

	public abstract string GetUniqueName();
}
