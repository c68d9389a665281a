/*
 * Base behaviour for dialog panels that can sit inside a BaseDialogFrame, with show, hide and
 * close transitions and bulk disabling of interactive children. Show and Hide can run LeanTween
 * scale, move and CanvasGroup alpha tweens on dialogRoot, then call the matching hook
 * (OnUnstacked, OnOpened or OnHidden) when they finish. On low-end devices, or when tweenDisabled
 * is set, they call that hook at once instead. Close first notifies DialogManager and passes
 * whether the dialog below should refresh; OnClosed then destroys dialogRoot. Title, close-button
 * and spinner setters go to the frame when one is attached, and otherwise to this dialog's own
 * references.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Alvedex;

public class BaseDialog : MonoBehaviour {
    protected const float TWEEN_TIME = 0.3f;
    private const float WEB_SCROLL_SENSITIVITY = 1.0f;

    public float maxWidth = 0f;
    public float maxHeight = 0f;
    public GameObject framePrefab;
    public Text titleText;
    public Button closeButton;
    public bool showMaxBuyButton;
    public bool showPremiumContainer;
    /// <summary>
    /// When true (the default), Show, Hide and Close skip every tween and call their completion
    /// hooks at once.
    /// </summary>
    public bool tweenDisabled = true;
    /// <summary>
    /// Set by OnUnstack(true) and passed to DialogManager.UnstackDialog when this dialog closes.
    /// </summary>
    protected bool m_refreshDialogOnBack = false;

    protected BaseDialogFrame m_frame;
    public BaseDialogFrame frame { get { return m_frame; } set { m_frame = value; } }
    /// <summary>
    /// With a frame attached, tweens, child searches and destruction act on the frame's object so
    /// frame and contents move together; without one they act on this object.
    /// </summary>
    public GameObject dialogRoot { get { return (m_frame != null) ? m_frame.gameObject : gameObject; } }

    public bool areSelectableComponentsDisabled { get; private set; }
    /// <summary>
    /// Holds only the components this class switched to non-interactable, so components that were
    /// already non-interactable stay that way after ReenableSelectableComponents.
    /// </summary>
    List<Selectable> m_disabledSelectableComponents;

    public bool areScrollableComponentsDisabled { get; private set; }
    List<ScrollRect> m_disabledScrollableComponents;

    protected virtual void Awake() {
    }

    protected virtual void Start() {
        // Web builds set the scroll sensitivity of every ScrollRect under dialogRoot to 1, once at
        // Start.
        if (UIManager.instance.uiType == UIType.Web) {
            SetScrollSensitivity(WEB_SCROLL_SENSITIVITY);
        }
    }

    public string GetDefaultTitleText() {
        // The key comes from the runtime type name; for example, an AlertDialog looks up
        // "DialogTitle_AlertDialog". When no localized text exists, the result is an empty string.
        string key = "DialogTitle_" + this.GetType().ToString();
        if (LocalizationManager.instance.HasText(key)) {
            return LocalizationManager.instance.GetText(key);
        }
        return string.Empty;
    }

    public virtual void OnCloseButtonClick() {
        LogManager.instance.AddBreadcrumb(this.GetType().Name + ":OnCloseButtonClick");
        Close();
    }

    public virtual void OnUnstack(bool refreshDialog = false) {
        if (refreshDialog) {
            m_refreshDialogOnBack = true;
        }
    }

    public virtual void Show(bool isUnstacking = false) {
        LogManager.instance.AddBreadcrumb(this.GetType().Name + ":Show:" + isUnstacking);
        SetActive(true);

        if (!QualitySettingsHelper.IsLowEndDevice() && !tweenDisabled) {
            RectTransform parentRectTransform = dialogRoot.GetComponent<RectTransform>();
            if (parentRectTransform) {
                // Unstacking moves the root back to Vector3.one / 2 (0.5 on each axis), reversing
                // the slide that Hide applies.
                if (isUnstacking) {
                    LeanTween
                        .move(parentRectTransform, Vector3.one / 2f, TWEEN_TIME)
                        .setOnComplete(OnUnstacked)
                        .setEase(LeanTweenType.easeOutExpo)
                        .setUseEstimatedTime(true);
                }
                else {
                    // A newly shown dialog starts at half scale and grows to full scale while its
                    // alpha rises from 0 to 1 over 0.3 seconds.
                    parentRectTransform.localScale = Vector3.one / 2f;
                    LeanTween
                        .scale(parentRectTransform, Vector3.one, TWEEN_TIME)
                        .setOnComplete(OnOpened)
                        .setEase(LeanTweenType.easeOutExpo)
                        .setUseEstimatedTime(true);
                }

                LeanTween
                    .value(dialogRoot, UpdateCanvasGroupAlpha, 0f, 1f, TWEEN_TIME)
                    .setEase(LeanTweenType.easeOutExpo)
                    .setUseEstimatedTime(true);
            }
        }
        else {
            // Without tweens, the hook runs in the same call, so subclasses see OnOpened or
            // OnUnstacked before Show returns.
            if (isUnstacking) {
                OnUnstacked();
            }
            else {
                OnOpened();
            }
        }
    }

    protected virtual void OnUnstacked() {
    }

    protected virtual void OnOpened() {
    }

    public virtual void Hide() {
        if (!QualitySettingsHelper.IsLowEndDevice() && !tweenDisabled) {
            RectTransform parentRectTransform = dialogRoot.GetComponent<RectTransform>();
            if (parentRectTransform) {
                // Slides the root 900 units left while it fades; OnHidden then deactivates it
                // until a later Show(true) brings it back.
                LeanTween
                    .move(parentRectTransform, new Vector3(-900f, 0f, 0f), TWEEN_TIME)
                    .setOnComplete(OnHidden)
                    .setEase(LeanTweenType.easeOutExpo)
                    .setUseEstimatedTime(true);

                LeanTween
                    .value(dialogRoot, UpdateCanvasGroupAlpha, 1f, 0f, TWEEN_TIME);
            }
        }
        else {
            OnHidden();
        }
    }

    protected virtual void OnHidden() {
        SetActive(false);
    }

    public virtual void Close() {
        // DialogManager is told before any tween starts, so the dialog below is handled while this
        // one animates out.
        MonoBehaviourSingleton<DialogManager>.instance.UnstackDialog(m_refreshDialogOnBack);
        MonoBehaviourSingleton<DialogManager>.instance.OnDialogClose(this);

        // Unlike Show and Hide, this checks only tweenDisabled, so low-end devices still tween the
        // close when tweenDisabled is false.
        if (!tweenDisabled) {
            RectTransform parentRectTransform = dialogRoot.GetComponent<RectTransform>();
            if (parentRectTransform) {
                LeanTween
                    .scale(parentRectTransform, Vector3.one / 2f, TWEEN_TIME)
                    .setEase(LeanTweenType.easeOutExpo)
                    .setOnComplete(OnClosed)
                    .setUseEstimatedTime(true);
                // Making the root the first sibling draws it behind its siblings while it shrinks
                // and fades.
                parentRectTransform.SetAsFirstSibling();

                LeanTween
                    .value(dialogRoot, UpdateCanvasGroupAlpha, 1f, 0f, TWEEN_TIME)
                    .setUseEstimatedTime(true);
            }
        }
        else {
            OnClosed();
        }
    }

    protected virtual void OnClosed() {
        if (dialogRoot) {
            // Destroys the frame's object when a frame is attached, and otherwise this dialog's
            // own object.
            Destroy(dialogRoot);
        }
    }

    public void SetActive(bool value) {
        // A MissingReferenceException from an already destroyed frame or object is swallowed, so
        // the call then does nothing.
        try {
            if (frame != null) {
                frame.gameObject.SetActive(value);
            }
            if (this.gameObject != null) {
                this.gameObject.SetActive(value);
            }
        }
        catch (MissingReferenceException) {
            // Nothing to do.
        }
    }

    public void SetTitleText(string title) {
        if (m_frame) {
            m_frame.SetTitleText(title);
        }
        else if (titleText) {
            titleText.text = title;
        }
    }

    public void SetCloseButtonActive(bool active) {
        if (m_frame) {
            m_frame.SetCloseButtonActive(active);
        }
        else if (closeButton) {
            closeButton.gameObject.SetActive(active);
        }
    }

    public void SetCloseButtonInteractable(bool interactable) {
        if (m_frame) {
            m_frame.SetCloseButtonInteractable(interactable);
        }
        else if (closeButton) {
            closeButton.interactable = interactable;
        }
    }

    public void SetSpinnerActive(bool value) {
        if (m_frame) {
            m_frame.SetSpinnerActive(value);
        }
    }

    /// <summary>
    /// Skips components that are already non-interactable. When disableCloseButton is false, it
    /// leaves both the dialog's and the frame's close button alone. A second call before reenabling
    /// only logs a warning.
    /// </summary>
    public void DisableAllSelectableComponents(bool disableCloseButton = true, bool showSpinner = true) {
        if (!areSelectableComponentsDisabled) {
            if (m_disabledSelectableComponents == null) {
                m_disabledSelectableComponents = new List<Selectable>();
            }

            var components = dialogRoot.GetComponentsInChildren<Selectable>();
            foreach (var component in components) {
                bool isCloseButton = false;
                if (!disableCloseButton) {
                    if (component == this.closeButton || (m_frame && component == m_frame.closeButton)) {
                        isCloseButton = true;
                    }
                }

                if (disableCloseButton || !isCloseButton) {
                    if (component.interactable) {
                        component.interactable = false;
                        m_disabledSelectableComponents.Add(component);
                    }
                }
            }

            if (showSpinner) {
                SetSpinnerActive(true);
            }

            areSelectableComponentsDisabled = true;
        }
        else {
            Debug.LogWarning("Selectable components are already disabled.", this.gameObject);
        }
    }

    public void ReenableSelectableComponents() {
        if (areSelectableComponentsDisabled && m_disabledSelectableComponents != null) {
            foreach (var component in m_disabledSelectableComponents) {
                // Entries destroyed while disabled compare equal to null under Unity's object
                // equality and are skipped.
                if (component != null) {
                    component.interactable = true;
                }
            }
            m_disabledSelectableComponents.Clear();

            // The spinner is hidden here even when the disable call passed showSpinner false.
            SetSpinnerActive(false);

            areSelectableComponentsDisabled = false;
        }
        else {
            Debug.LogWarning("Selectable components were not disabled.", this.gameObject);
        }
    }

    public void DisableScrollableComponents() {
        if (!areScrollableComponentsDisabled) {
            if (m_disabledScrollableComponents == null) {
                m_disabledScrollableComponents = new List<ScrollRect>();
            }

            var components = dialogRoot.GetComponentsInChildren<ScrollRect>();
            // Every ScrollRect is recorded, even one that was already non-vertical, so reenabling
            // turns vertical scrolling on for all of them.
            foreach (var component in components) {
                component.vertical = false;
                m_disabledScrollableComponents.Add(component);
            }

            areScrollableComponentsDisabled = true;
        }
        else {
            Debug.LogWarning("Scrollable components are already disabled.", this.gameObject);
        }
    }

    public void ReenableScrollableComponents() {
        if (areScrollableComponentsDisabled && m_disabledScrollableComponents != null) {
            foreach (var component in m_disabledScrollableComponents) {
                component.vertical = true;
            }
            m_disabledScrollableComponents.Clear();

            areScrollableComponentsDisabled = false;
        }
        else {
            Debug.LogWarning("Scrollable components were not disabled.", this.gameObject);
        }
    }

    private void SetScrollSensitivity(float sensitivityValue) {
        ScrollRect[] scrollRect = dialogRoot.GetComponentsInChildren<ScrollRect>();
        foreach (ScrollRect component in scrollRect) {
            component.scrollSensitivity = sensitivityValue;
        }
    }

    private void UpdateCanvasGroupAlpha(float tweenValue) {
        // The alpha changes only when dialogRoot carries a CanvasGroup; otherwise the fade tweens
        // have no visible effect.
        CanvasGroup canvasGroup = dialogRoot.GetComponent<CanvasGroup>();
        if (canvasGroup) {
            canvasGroup.alpha = tweenValue;
        }
    }
}
