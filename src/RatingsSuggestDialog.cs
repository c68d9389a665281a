/*
 * Shows the rating prompt and splits players by the star they pick. Populate records in
 * PlayerPrefs when and how often the prompt was seen. Each star handler opens the positive or
 * negative follow-up with the same rating config, then closes this dialog. The follow-ups get
 * "RatingsSuggestDialog" as their origin, while this dialog's own analytics use the origin it was
 * given.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class RatingsSuggestDialog : BaseDialog
{
	public Text messageText;
	public Text altText;

	private string m_origin;
	private RatingConfig m_ratingConfig;

	public void Populate(string origin, RatingConfig ratingConfig)
	{
		m_origin = origin;
		m_ratingConfig = ratingConfig;

		messageText.text = LocalizationManager.instance.GetText("RatingsSuggestDialog_Message");
		altText.text = LocalizationManager.instance.GetText("RatingsSuggestDialog_MessageAlt");

		// Update last-seen date AND impression count on showing the suggest dialog (NOT positive or negative feedback).
		int now = TimeManager.instance.serverTime;
		PlayerPrefs.SetInt(LocalStorageConstants.RATINGS_LASTSEEN_TIMESTAMP, now);

		// The count reads 0 when absent and is pre-incremented before storing, so a stored 2
		// becomes 3. The last-seen value is server time, not device time.
		int impressionCount = PlayerPrefs.GetInt(LocalStorageConstants.RATINGS_IMPRESSION_COUNT, 0);
		PlayerPrefs.SetInt(LocalStorageConstants.RATINGS_IMPRESSION_COUNT, ++impressionCount);
		
		PlayerPrefs.Save();

		UncleSamPanel uncleSamPanel = base.gameObject.GetComponentInChildren<UncleSamPanel>();
		if (uncleSamPanel != null)
		{
			uncleSamPanel.ShowUncleSam(UncleSamState.Aggressive_Idle);
		}

		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "ratings_suggest_dialog", AnalyticsHelper.NAV_ACTION_IMPRESSION);
	}

	/// <summary>
	/// starIndex is not checked here; it only shapes the analytics event name, so star 5 gives
	/// star_5_button.
	/// </summary>
	public void OnPositiveFeedbackClick(int starIndex)
	{
		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "star_"+starIndex+"_button", AnalyticsHelper.NAV_ACTION_CLICKED);

		RatingsPositiveFeedbackDialog dialog = DialogManager.instance.DisplayDialog<RatingsPositiveFeedbackDialog>();
		// Populate is skipped if DisplayDialog returns null, but this dialog closes either way.
		if (dialog != null)
		{
			dialog.Populate("RatingsSuggestDialog", m_ratingConfig);
		}

		Close();
	}

	public void OnNegativeFeedbackClick(int starIndex)
	{
		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "star_"+starIndex+"_button", AnalyticsHelper.NAV_ACTION_CLICKED);

		RatingsNegativeFeedbackDialog dialog = DialogManager.instance.DisplayDialog<RatingsNegativeFeedbackDialog>();
		if (dialog != null)
		{
			dialog.Populate("RatingsSuggestDialog", m_ratingConfig);
		}

		Close();
	}

	public override void OnCloseButtonClick()
	{
		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "close_button", AnalyticsHelper.NAV_ACTION_DISMISSED);

		base.OnCloseButtonClick();
	}
}
