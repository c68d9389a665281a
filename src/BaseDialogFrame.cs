/*
 * Wraps a BaseDialog in shared chrome: a title, a close button and a loading spinner. Populate
 * clears the content panel, links the dialog back through its frame property, and attaches the
 * dialog under the panel. Close clicks are forwarded to the dialog's OnCloseButtonClick, and Awake
 * hides the spinner.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class BaseDialogFrame : MonoBehaviour {
    public Text titleText;
    public Button closeButton;
    public GameObject contentPanel;
    public GameObject spinner;

    public BaseDialog contents { get; protected set; }

    protected virtual void Awake() {
        SetSpinnerActive(false);
    }

    public virtual void OnCloseButtonClick() {
        // With no contents set, a close click does nothing.
        if (contents) {
            contents.OnCloseButtonClick();
        }
    }

    public void SetTitleText(string title) {
        if (titleText) {
            // Frame titles are shown in upper case, and a null title throws here.
            titleText.text = title.ToUpper();
        }
        else {
            Debug.LogWarning("Title Text reference is null.");
        }
    }

    public void SetCloseButtonActive(bool active) {
        if (closeButton) {
            closeButton.gameObject.SetActive(active);
        }
    }

    public void SetCloseButtonInteractable(bool interactable) {
        if (closeButton) {
            closeButton.interactable = interactable;
        }
    }

    public void SetSpinnerActive(bool value) {
        if (spinner) {
            spinner.SetActive(value);
        }
    }

    public void Populate(BaseDialog inContents) {
        contents = inContents;

        if (contentPanel) {
            GameObjectUtil.DestroyChildren(contentPanel);
            // With null contents, the panel is left cleared and empty.
            if (contents) {
                contents.frame = this;
                UIUtil.AttachChild(contentPanel.gameObject, contents.gameObject, false);
            }

            RectTransform parentRectTransform = this.GetComponent<RectTransform>();
            // Making the frame the first sibling draws it behind the other children of the same
            // parent.
            parentRectTransform.SetAsFirstSibling();
        }
        else {
            Debug.LogWarning("Contents Panel reference is null.");
        }
    }
}
