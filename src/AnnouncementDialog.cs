/*
 * Shows a character pose with a message that scales in, waits, and then accepts a click to advance
 * through queued messages or to close. Populate sets the first pose and message, can pause game
 * time, and starts a scale tween. That tween's completion runs a dismiss-delay tween and then
 * ShowTapToContinue, which sets the prompt and unlocks clicks. Queue adds further pose/message
 * pairs, and OnClick uses one pair per click before it runs the close callback and closes.
 * OnDestroy cancels this object's tweens and removes the pause time scale if it is still
 * registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class AnnouncementDialog : BaseDialog {
    private const float DISMISS_DELAY = 1.0f; //in seconds
    private const float DISPLAY_MESSAGE_DELAY = 0.3f; //in seconds

    [SerializeField] UncleSamPanel uncleSam;
    [SerializeField] GameObject messageContainer;
    [SerializeField] Text messageLabel;
    [SerializeField] Text clickToContinueLabel;
    [SerializeField] GameObject adMessageContainer;
    [SerializeField] Text adMessageText;
    [SerializeField] AdButton adButton;

    /// <summary>
    /// The two queues are filled together by Queue and emptied together by OnClick, and a click
    /// only advances when both hold an entry.
    /// </summary>
    private Queue<UncleSamState> m_stateQueue = new Queue<UncleSamState>();
    private Queue<string> m_messageQueue = new Queue<string>();
    private float m_dismissDelay = 0f;
    /// <summary>
    /// Stays false from Populate until ShowTapToContinue runs, so clicks during the scale-in and
    /// the dismiss delay are ignored.
    /// </summary>
    private bool m_allowClick = false;
    private UnityEngine.Events.UnityAction m_onCloseCallback;
    private bool m_enableAdMessage = false;

    public void Populate(UncleSamState state, string message, bool pauseGame = false, bool dismissDelay = false, UnityEngine.Events.UnityAction onCloseCallback = null, bool enableAdMessage = false) {
        if (uncleSam) {
            uncleSam.ShowUncleSam(state);
        }

        if (messageLabel) {
            messageLabel.text = message;
        }

        if (clickToContinueLabel) {
            clickToContinueLabel.text = string.Empty;
        }

        if (pauseGame) {
            TimeScaleManager.instance.AddGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE, 0.0f);
        }

        // With dismissDelay true, the prompt appears 1 second after the 0.3 second scale-in ends;
        // otherwise the wait tween lasts zero seconds.
        m_dismissDelay = (dismissDelay) ? DISMISS_DELAY : 0f;
        m_allowClick = false;
        m_onCloseCallback = onCloseCallback;
        m_enableAdMessage = enableAdMessage;
        if (adMessageContainer) {
            adMessageContainer.SetActive(false);
        }
        if (adMessageText) {
            var multiplyEffects = EffectManager.instance.GetEffectsByType("MultiplyAdInvestmentBonusEffect");
            // The multiplier is "3" when at least one effect of that type is active, and "2" when
            // the lookup returns null or an empty list.
            var amount = (multiplyEffects != null && multiplyEffects.Count > 0) ? "3" : "2";
            adMessageText.text = LocalizationManager.instance.GetText("AnnouncementDialog_AdMessage", new Dictionary<string, string>() { { "multiplier", amount } });
        }

        // The container starts at zero scale so it is hidden before the first tween update.
        UpdateContainerScale(0f);
        // setUseEstimatedTime makes the tween run on real time, so it still plays after pauseGame
        // has set the game time scale to 0.
        LeanTween
            .value(gameObject, UpdateContainerScale, 0f, 1f, DISPLAY_MESSAGE_DELAY)
            .setEase(LeanTweenType.easeOutExpo)
            .setOnComplete(WaitForTapToContinue)
            .setUseEstimatedTime(true);
    }

    public void Queue(UncleSamState state, string message) {
        m_stateQueue.Enqueue(state);
        m_messageQueue.Enqueue(message);
    }

    private void OnDestroy() {
        LeanTween.cancel(gameObject);

        // The pause scale exists only when Populate was called with pauseGame, so it is checked
        // before removal.
        if (TimeScaleManager.instance.HasGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE)) {
            TimeScaleManager.instance.RemoveGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE);
        }
    }

    private void WaitForTapToContinue() {
        // wait a bit to give it impactful presence
        LeanTween
            .value(gameObject, 0f, 1f, m_dismissDelay)
            .setOnComplete(ShowTapToContinue)
            .setUseEstimatedTime(true);
    }

    private void ShowTapToContinue() {
        if (UIManager.instance.uiType == UIType.Web) {
            clickToContinueLabel.text = LocalizationManager.instance.GetText("click_to_continue");
        } else {
            clickToContinueLabel.text = LocalizationManager.instance.GetText("tap_to_continue");
        }
        m_allowClick = true;

        if (adMessageContainer) {
            // The ad message appears only when Populate enabled it, the basic FTUE is finished,
            // and at least one stackable ad remains.
            adMessageContainer.SetActive(m_enableAdMessage && FTUEManager.instance.isBasicFTUEFinished && AdManager.instance.NumRemainingStackableAds() > 0);
        }
    }

    private void UpdateContainerScale(float scale) {
        RectTransform messageContainerRT = messageContainer.GetComponent<RectTransform>();
        messageContainerRT.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// After the first message, each allowed click shows the next queued pair. When the queues are
    /// empty, the click runs the callback and closes the dialog.
    /// </summary>
    public void OnClick() {
        if (!m_allowClick) {
            return;
        }

        if (m_stateQueue.Count > 0 && m_messageQueue.Count > 0) {
            if (uncleSam) {
                uncleSam.ShowUncleSam(m_stateQueue.Dequeue());
            }
            if (messageLabel) {
                messageLabel.text = m_messageQueue.Dequeue();
            }
        }
        else {
            if (m_onCloseCallback != null) {
                m_onCloseCallback();
            }
            Close();
        }

        AudioManager.instance.Play("click");
    }

    /// <summary>
    /// The ad button's click runs after this dialog's own click handling, whether that handling
    /// advanced, closed or returned early.
    /// </summary>
    public void OnAdMessageClick() {
        OnClick();
        if (adButton) {
            adButton.OnClick();
        }
    }
}
