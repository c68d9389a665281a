using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Alvedex;

/// <summary>
/// Generic alert; the callback passed to Populate runs after the base close has started.
/// </summary>
public class AlertDialog : BaseDialog {
    [SerializeField] protected Text alertMessage;

    UnityAction m_onClose;

    public override void OnCloseButtonClick() {
        base.OnCloseButtonClick();
        if (m_onClose != null) {
            m_onClose();
        }
    }

    // Makes this panel generic by allowing you to define the title, message, and callback on close later
    public void Populate(string title, string message, UnityAction onClose) {
        SetTitleText(title);

        if (alertMessage) {
            alertMessage.text = message;
        }

        m_onClose = onClose;

        // Re-enabled here in case an earlier busy state left the close button locked.
        SetCloseButtonInteractable(true);
    }
}
