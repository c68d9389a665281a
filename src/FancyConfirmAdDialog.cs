/*
 * Adds a bonus-time countdown to the fancy confirm dialog, plus an optional continue button that
 * replaces accept and cancel. Once Populate marks the dialog initialized, Update rewrites the
 * timer text every frame from the ad manager.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FancyConfirmAdDialog : FancyConfirmDialog
{
    public Text timerText;
    public Button continueButton;

    private bool m_initialized;

    private void Update()
    {
        // Skips frames before Populate so the timer is not drawn on an unpopulated dialog.
        if (m_initialized)
        {
            RefreshTimerText();
        }
    }

    public void Populate(ConfirmDialog.Options options, UncleSamState state, bool showContinueButton)
    {
        Populate(options, state);

        if (acceptButton)
        {
            // Accept and cancel are shown exactly when continue is hidden, so only one set of
            // buttons is visible at a time.
            acceptButton.gameObject.SetActive(!showContinueButton);
        }

        if (cancelButton)
        {
            cancelButton.gameObject.SetActive(!showContinueButton);
        }

        if (continueButton)
        {
            continueButton.gameObject.SetActive(showContinueButton);
        }

        RefreshTimerText();

        m_initialized = true;
    }

    private void RefreshTimerText()
    {
        if (timerText)
        {
            int bonusTimeRemaining = MonoBehaviourSingleton<AdManager>.instance.GetBonusTimeRemaining();
            // A zero or negative remaining time clears the label rather than showing a zero timer.
            if (bonusTimeRemaining > 0)
            {
                string timeFormatted = TimeUtil.FormatTime(bonusTimeRemaining, 3, true);
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                replacements.Add("formattedTime", timeFormatted);
                timerText.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("BonusTimeRemaining", replacements);
            }
            else
            {
                timerText.text = string.Empty;
            }
        }
    }

    public void OnContinueButtonClick()
    {
        // Goes through the inherited close-button handler, not the accept path.
        base.OnCloseButtonClick();
    }
}
