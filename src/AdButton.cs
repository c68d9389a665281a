/*
 * Shows the remaining ad bonus time on a timer label and sets an animator flag while that bonus is
 * active. When clicked, it offers a confirm dialog to watch a video ad, or shows an alert if no ad
 * is available. After each ad that finishes successfully, the confirm dialog is stacked again in
 * rewatch mode, so the player can chain ads. The dialog's message and character state depend on
 * how many stackable ads remain.
 */
using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AdButton : MonoBehaviour
{
    #region variables
    [SerializeField]
    private Text timerText;

    [SerializeField]
    private Animator animator;
    /// <summary>
    /// The parameter name is hashed once, so each SetBool call skips the string lookup.
    /// </summary>
    private int m_animatorParameterAdActive = Animator.StringToHash("AdActivated");
    #endregion // variables

    #region startup
    void Start()
    {
        Update();
    }
    #endregion // startup

    #region general
    private void Update()
    {
        // AdManager is queried only once the game is ready. Without a timer label, neither the
        // text nor the animator flag is updated.
        if (GameManager.IsReady() && timerText != null)
        {
            var remainingSeconds = AdManager.instance.GetBonusTimeRemaining();
            if (remainingSeconds > 0)
            {
                timerText.text = TimeUtil.FormatTime(remainingSeconds, 2, true);
                UpdateAdAnimatorAdActiveParameter(true);
            }
            else
            {
                timerText.text = string.Empty;
                UpdateAdAnimatorAdActiveParameter(false);
            }
        }
    }

    private void UpdateAdAnimatorAdActiveParameter(bool adActive)
    {
        // A Unity object converts to false when it is unassigned or destroyed.
        if (animator)
        {
            animator.SetBool(m_animatorParameterAdActive, adActive);
        }
    }

    /// <summary>
    /// Callback when the ad button has been clicked.
    /// </summary>
    public void OnClick()
    {
        // Track when a user explicitly taps on "Continue"
        AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "Video Ad Button", null, AnalyticsHelper.NAV_ACTION_CLICKED, null);

        // CTA for the dialog
        if (AdManager.instance.IsVideoAdAvailable())
        {
            DisplayFancyAdConfirmDialog(false);
        }
        else
        {
            // Reuse the assets for 'ActiveTimeRewardNoAvailableAdsPopup'
            var message = LocalizationManager.instance.GetText("AlertMessage_AdsUnavailable");
            DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, message);
        }
    }

    public void DisplayFancyAdConfirmDialog(bool rewatchAdFlow)
    {
        // If no dialog is returned, the click has no visible result.
        FancyConfirmAdDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<FancyConfirmAdDialog>(false);
        if (dialog)
        {
            var investmentBonusMultiplyEffects = EffectManager.instance.GetEffectsByType("MultiplyAdInvestmentBonusEffect");
            // Any active MultiplyAdInvestmentBonusEffect raises the multiplier placeholder from
            // "2" to "3".
            var multiplier = investmentBonusMultiplyEffects != null && investmentBonusMultiplyEffects.Count > 0 ? "3" : "2";
            var adsRemaining = AdManager.instance.NumRemainingStackableAds();
            var textArgs = new Dictionary<string, string>()
            {
                { "multiplier", multiplier },
                { "adsRemaining", adsRemaining.ToString() }
        };

            string message;
            UncleSamState uncleSamState;
            // With 2 ads left on the first click, "ConfirmMessage_ViewAd" is shown. At 0 ads left,
            // the no-views message and the Aggressive state are used, whatever the flow.
            if (adsRemaining > 0)
            {
                if (rewatchAdFlow)
                {
                    uncleSamState = UncleSamState.CTA_Idle;
                    message = LocalizationManager.instance.GetText("ConfirmMessage_ViewAdAgain", textArgs);
                }
                else
                {
                    uncleSamState = UncleSamState.Neutral_Idle;
                    message = LocalizationManager.instance.GetText("ConfirmMessage_ViewAd", textArgs);
                }
            }
            else
            {
                uncleSamState = UncleSamState.Aggressive_Idle;
                message = LocalizationManager.instance.GetText("ConfirmMessage_NoAdViewsRemaining", textArgs);
            }

            // The final argument is true only when no stackable ads remain.
            dialog.Populate(new ConfirmDialog.Options()
            {
                messageText = message,
                acceptButtonCallback = () =>
                {
                    // A failed ad ends the chain. A successful one reopens the dialog with
                    // rewatchAdFlow set to true, which re-reads the remaining ad count.
                    AdManager.instance.PlayVideoAd((bool success) =>
                    {
                        if (success)
                        {
                            DisplayFancyAdConfirmDialog(true);
                        }
                    });
                }
            }, uncleSamState, adsRemaining <= 0);
        }
    }
    #endregion // general
}
