using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shine ButtonShimmer lays over a button (Resources "intro/Shimmer"): a masked image whose child
/// ShContainer slides across it.
/// </summary>
[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(Image))]
public class Shimmer : MonoBehaviour
{
	public RectTransform ShContainer;
}
