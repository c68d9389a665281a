using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paints the Image beside it in the theme colour whenever this component is enabled.
/// </summary>
[RequireComponent(typeof(Image))]
public class UITheme : MonoBehaviour
{
	[SerializeField] private Color m_color = Color.white;

	private void OnEnable()
	{
		Image image = GetComponent<Image>();
		if (image != null)
		{
			image.color = m_color;
		}
	}
}
