/*
 * Switches a UITheme off and paints the Image a fixed disabled color while the referenced button
 * is not interactable, and switches the theme back on when it is. Awake checks the references and
 * applies the state once; Update repeats this only after a UserManager instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UITheme))]
[RequireComponent(typeof(Image))]
public class OverrideUIThemeWhenButtonIsNotInteractable : MonoBehaviour {
	[SerializeField]
	private Button button;
	[SerializeField]
	private Color disabledColor;

	private Image m_image;
	private UITheme m_uiTheme;

	void Awake() {
		m_image = GetComponent<Image>();
		if (m_image == null) {
			Debug.LogError(gameObject.name + " does not have an Image.", this.gameObject);
		}

		m_uiTheme = GetComponent<UITheme>();
		if (m_uiTheme == null) {
			Debug.LogError(gameObject.name + " does not have a UITheme.", this.gameObject);
		}

		if (button == null) {
			Debug.LogError("Button is null.", this.gameObject);
		}

		Update();
	}

	void Update() {
		if (MonoBehaviourSingleton<UserManager>.instance != null
			&& m_image != null
			&& m_uiTheme != null
			&& button != null) {
			// Acting only when the state differs from the theme's enabled flag applies the color
			// once per transition.
			if (button.interactable && !m_uiTheme.enabled) {
				m_uiTheme.enabled = true;
			}
			else if (!button.interactable && m_uiTheme.enabled) {
				m_uiTheme.enabled = false;
				m_image.color = disabledColor;
			}
		}
	}
}
