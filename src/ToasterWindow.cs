using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The toaster message window: shows a title and a description for DISPLAY_DURATION seconds, then
/// hides.
/// </summary>
public class ToasterWindow : MonoBehaviour
{
	private const float DISPLAY_DURATION = 3.0f;

	public Text titleLabel;
	public Text descriptionLabel;

	private float m_timeRemaining;

	void Update()
	{
		if (m_timeRemaining > 0.0f)
		{
			m_timeRemaining -= Time.unscaledDeltaTime;
			if (m_timeRemaining <= 0.0f)
			{
				InstantHide();
			}
		}
	}

	public void InstantHide()
	{
		m_timeRemaining = 0.0f;
		gameObject.SetActive(false);
	}

	public void ShowToaster(ToasterType type, string title, string description)
	{
		if (titleLabel != null)
		{
			titleLabel.text = title;
		}
		if (descriptionLabel != null)
		{
			descriptionLabel.text = description;
		}

		m_timeRemaining = DISPLAY_DURATION;
		gameObject.SetActive(true);
	}
}
