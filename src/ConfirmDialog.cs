/*
 * Shows a two-button confirmation built from an Options object. Populate stores the options and
 * fills the title, the message, and the accept and cancel button sprites, icons and labels,
 * falling back to defaults where values are missing. Accept and cancel each log a breadcrumb,
 * close the dialog and then run their own callback, while the close button runs the base close and
 * then its callback. Any callback fires only after Populate has stored non-null options.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmDialog : BaseDialog
{
    [SerializeField] protected Text messageText;
    [SerializeField] protected Button acceptButton;
    [SerializeField] protected Image acceptButtonBackground;
    [SerializeField] protected Image acceptButtonIcon;
    [SerializeField] protected Text acceptButtonText;
    [SerializeField] protected Button cancelButton;
    [SerializeField] protected Image cancelButtonBackground;
    [SerializeField] protected Image cancelButtonIcon;
    [SerializeField] protected Text cancelButtonText;

    //PROPERTIES
    public Options options { get; private set; }
#region OnCloseButtonClick
    public override void OnCloseButtonClick()
    {
        // The base close runs first, and the optional close callback runs after it.
        base.OnCloseButtonClick();
        if(options != null && options.closeButtonCallback != null)
        {
            options.closeButtonCallback();
        }
    }
#endregion

#region OnButton
    public void OnAcceptButtonClick()
    {
        MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":OnAcceptButtonClick");

        // The dialog closes before the accept callback runs.
        Close();
        if(options != null && options.acceptButtonCallback != null)
        {
            options.acceptButtonCallback();
        }
    }

    public void OnCancelButtonClick()
    {
        MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":OnCancelButtonClick");

        // Mirrors accept: close first, then the optional cancel callback.
        Close();
        if(options != null && options.cancelButtonCallback != null)
        {
            options.cancelButtonCallback();
        }
    }
#endregion

    public void Populate(Options options)
    {
        this.options = options;
        if(options != null)
        {
            // Each visual part is updated only if its component is assigned, so a prefab without
            // some of them still works.
            SetTitleText(options.titleText);
            if(messageText)
            {
                // An empty or null message shows a fixed placeholder instead of localized text.
                messageText.text = !string.IsNullOrEmpty(options.messageText) ? options.messageText : "Confirm message not defined";
            }
            // accept
            if(acceptButtonBackground)
            {
                // The background is replaced only when a sprite is given; otherwise the sprite set
                // on the prefab stays.
                if (options.acceptButtonBackgroundSprite != null)
                {
                    acceptButtonBackground.sprite = options.acceptButtonBackgroundSprite;
                }
            }
            if(acceptButtonIcon)
            {
                // Without an icon sprite the icon object is hidden, so an icon from an earlier
                // Populate does not linger.
                if (options.acceptButtonIconSprite)
                {
                    acceptButtonIcon.sprite = options.acceptButtonIconSprite;
                    acceptButtonIcon.gameObject.SetActive(true);
                }
                else 
                {
                    acceptButtonIcon.gameObject.SetActive(false);
                }
            }
            if(acceptButtonText)
            {
                // An empty label falls back to the localized "Accept" text; the cancel button uses
                // "Cancel" in the same way.
                acceptButtonText.text = !string.IsNullOrEmpty(options.acceptButtonText) ? options.acceptButtonText : LocalizationManager.instance.GetText("Accept");
            }
            // cancel
            if(cancelButtonBackground)
            {
                if(options.cancelButtonBackgroundSprite != null)
                {
                    cancelButtonBackground.sprite = options.cancelButtonBackgroundSprite;
                }
            }
            if(cancelButtonIcon)
            {
                if (options.cancelButtonIconSprite)
                {
                    cancelButtonIcon.sprite = options.cancelButtonIconSprite;
                    cancelButtonIcon.gameObject.SetActive(true);
                }
                else 
                {
                    cancelButtonIcon.gameObject.SetActive(false);
                }
            }
            if(cancelButtonText)
            {
                cancelButtonText.text = !string.IsNullOrEmpty(options.cancelButtonText) ? options.cancelButtonText : LocalizationManager.instance.GetText("Cancel");
            }
        }
        else
        {
            // With null options the visuals are left unchanged, and because null was stored, every
            // button runs without a callback.
            Debug.LogWarning("Options are null.");
        }
    }

    /// <summary>
    /// A plain holder of the dialog's content and callbacks; each field is optional and checked or
    /// given a default by Populate and the click handlers.
    /// </summary>
    public class Options
    {
        ///<summary>Text shown in the title</summary>
        public string titleText;
        ///<summary>Text shown in the message</summary>
        public string messageText;
        ///<summary>Sprite shown in the accept button</summary>
        public Sprite acceptButtonBackgroundSprite;
        ///<summary>Icon shown in the accept button</summary>
        public Sprite acceptButtonIconSprite;
        ///<summary>Text shown in the accept button. Defaults to LocalizationManager.GetText("Accept")</summary>
        public string acceptButtonText;
        ///<summary>The function to call when the accept button is clicked.</summary>
        public UnityAction acceptButtonCallback;
        ///<summary>Sprite shown in the cancel button</summary>
        public Sprite cancelButtonBackgroundSprite;
        ///<summary>Icon shown in the cancel button</summary>
        public Sprite cancelButtonIconSprite;
        ///<summary>Text shown in the cancel button. Defaults to LocalizationManager.GetText("Cancel")</summary>
        public string cancelButtonText;
        ///<summary>The function to call when the cancel button is clicked.</summary>
        public UnityAction cancelButtonCallback;
        ///<summary>The function to call when the close button is clicked.</summary>
        public UnityAction closeButtonCallback;
    }
}
