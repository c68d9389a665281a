/*
 * Makes a navigation tab follow a snapping scroll view. On each frame it compares the snap index
 * with its own sibling index and selects or unselects itself when they stop or start matching,
 * tinting and raising the icon and showing the label. Clicking jumps the scroll view to this tab.
 * ToggleInteractibility hides the button and red dot and blacklists this tab's index in the scroll
 * view.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationGridItem : MonoBehaviour {
	[SerializeField]
	private Image icon;
	[SerializeField]
	private Text label;
	[SerializeField]
	private GameObject button;
	[SerializeField]
	private GameObject redDot;
	[SerializeField]
	private UIScrollRectSnap scrollRectSnap;

	private const string HEX_SELECT_COLOR = "FFEC54";
	private const string HEX_UNSELECT_COLOR = "FFFFFF";
	private const float TWEEN_OFFSET_Y_WEB = 25f;
	private const float TWEEN_OFFSET_Y_MOBILE = 15f;
	private const float TWEEN_TIME = 0.3f;

	private Vector2 m_iconOriginalLocalPosition;
	private bool m_isSelected;


	private void Start() {
		if (icon != null) {
			// Stored once so that the select and unselect tweens move relative to the layout
			// position rather than a mid-tween one.
			m_iconOriginalLocalPosition = icon.transform.localPosition;
		}

		if (label != null) {
			label.enabled = false;
		}
	}

	private void Update() {
		if (scrollRectSnap != null) {
			// m_isSelected makes Select and Unselect run only on a change, not on every frame.
			if (m_isSelected && scrollRectSnap.index != index) {
				Unselect();
			} else if (!m_isSelected && scrollRectSnap.index == index) {
				Select();
			}
		}
	}

	private void Select() {
		if (icon != null) {
			icon.color = ColorUtil.HexToColor(HEX_SELECT_COLOR);

			// Cancelling first stops an unfinished unselect tween from competing with this one.
			LeanTween.cancel(icon.gameObject);

			var offsetY = UIManager.instance.uiType == UIType.Web
				? TWEEN_OFFSET_Y_WEB
				: TWEEN_OFFSET_Y_MOBILE;
			// Raised 25 units on web and 15 elsewhere, using real time instead of scaled game
			// time.
			LeanTween.moveLocalY(icon.gameObject, m_iconOriginalLocalPosition.y + offsetY, TWEEN_TIME)
				.setEase(LeanTweenType.easeOutExpo)
				.setUseEstimatedTime(true);
		}

		if (label != null) {
			label.enabled = true;
			label.color = ColorUtil.HexToColor(HEX_SELECT_COLOR);
		}

		m_isSelected = true;
	}

	private void Unselect() {
		if (icon != null) {
			icon.color = ColorUtil.HexToColor(HEX_UNSELECT_COLOR);

			LeanTween.cancel(icon.gameObject);
			LeanTween.moveLocalY(icon.gameObject, m_iconOriginalLocalPosition.y, TWEEN_TIME)
				.setEase(LeanTweenType.easeOutExpo)
				.setUseEstimatedTime(true);
		}

		if (label != null) {
			label.enabled = false;
			label.color = ColorUtil.HexToColor(HEX_UNSELECT_COLOR);
		}

		m_isSelected = false;
	}

	public void ToggleInteractibility(bool interactable) {
		// All three references are required; if any is missing, nothing changes.
		if (button && redDot && scrollRectSnap) {
			button.SetActive(interactable);
			redDot.SetActive(interactable);

			if (interactable) {
				scrollRectSnap.UnblacklistIndex(index);
			}
			else {
				scrollRectSnap.BlacklistIndex(index);
			}
		}
	}

	public void OnClick() {
		if (scrollRectSnap != null) {
			bool smooth = Alvedex.PlatformUtil.isWeb ? false : true;
			scrollRectSnap.ForceIndex(index, smooth);
		}
	}

	/// <summary>
	/// The index is the sibling position, so reordering tabs in the hierarchy changes which page
	/// each tab maps to.
	/// </summary>
	public int index {
		get { return transform.GetSiblingIndex(); }
	}
}
