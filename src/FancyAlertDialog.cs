/*
 * Shows a modal alert with an Uncle Sam pose and a message, and scales the message container from
 * 0 to 1 when populated. After the close button's base handling, it runs an optional callback.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class FancyAlertDialog : BaseDialog
{
    [SerializeField]
    private UncleSamPanel uncleSam;
    [SerializeField]
    private GameObject messageContainer;
    [SerializeField]
    private Text alertMessage;

    private UnityEngine.Events.UnityAction m_onClose;

    public void Populate(UncleSamState state, string message, UnityEngine.Events.UnityAction onClose)
    {
        if (uncleSam)
        {
            uncleSam.ShowUncleSam(state);
        }

        if (alertMessage)
        {
            alertMessage.text = message;
        }

        m_onClose = onClose;

        SetCloseButtonInteractable(true);

        // Scale is set to 0 first so the container never appears at full size before the tween's
        // first step. Estimated time keeps the grow-in independent of Time.timeScale.
        UpdateContainerScale(0f);
        LeanTween.value(gameObject, UpdateContainerScale, 0f, 1.0f, TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
    }

    private void OnDestroy()
    {
        // Stops the scale tween so it cannot call UpdateContainerScale after the object is
        // destroyed.
        LeanTween.cancel(gameObject);
    }

    public override void OnCloseButtonClick()
    {
        base.OnCloseButtonClick();

        // A null onClose is allowed; closing then does only the base behavior.
        if (m_onClose != null)
        {
            m_onClose();
        }
    }

    private void UpdateContainerScale(float scale)
    {
        if (messageContainer)
        {
            RectTransform rect = messageContainer.GetComponent<RectTransform>();
            rect.localScale = new Vector3(scale, scale, scale);
        }
    }
}
