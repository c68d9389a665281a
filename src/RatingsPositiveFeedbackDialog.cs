/*
 * Shows the positive-rating follow-up dialog. Populate stores the origin and the rating config and
 * logs an impression. OnAcceptButtonClick opens the platform's store URL from that config, records
 * in PlayerPrefs that the player rated positively, and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class RatingsPositiveFeedbackDialog : BaseDialog
{
	public Text messageText;

	private string m_origin;
	private RatingConfig m_ratingConfig;

	public void Populate(string origin, RatingConfig ratingConfig)
	{
		m_origin = origin;
		m_ratingConfig = ratingConfig;

		UncleSamPanel uncleSamPanel = base.gameObject.GetComponentInChildren<UncleSamPanel>();
		if (uncleSamPanel != null)
		{
			uncleSamPanel.ShowUncleSam(UncleSamState.Aggressive_Idle);
		}

		messageText.text = LocalizationManager.instance.GetText("RatingsPositiveFeedbackDialog_Message");

		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "ratings_positive_dialog", AnalyticsHelper.NAV_ACTION_IMPRESSION);
	}

	public void OnAcceptButtonClick()
	{
		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "send_to_store", AnalyticsHelper.NAV_ACTION_CLICKED);

		string url = string.Empty;
		// Same platform choice and %%bundleId%% substitution as the negative dialog, but reading
		// the positive URLs.
		if (Application.platform == RuntimePlatform.Android)
		{
			url = m_ratingConfig.positiveUrlAndroid.Replace("%%bundleId%%", Application.bundleIdentifier);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			url = m_ratingConfig.positiveUrlIOS.Replace("%%bundleId%%", Application.bundleIdentifier);
		}
		else if(Application.platform.ToString().Contains("WebGLPlayer"))
		{
			url = m_ratingConfig.positiveUrlWeb.Replace("%%bundleId%%", Application.bundleIdentifier);
		}

		// With no URL for the platform, only a log line is written; the flag below is still
		// recorded.
		if(!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
		else
		{
			Debug.Log("Platform does not have an external ratings page");
		}

		// RATINGS_HAS_RATED_POSITIVE ends up 1 whether or not a URL was opened. The write and Save
		// happen only the first time, while it still reads 0.
		int ratedPositive = PlayerPrefs.GetInt(LocalStorageConstants.RATINGS_HAS_RATED_POSITIVE, 0);
		if (ratedPositive == 0)
		{
			PlayerPrefs.SetInt(LocalStorageConstants.RATINGS_HAS_RATED_POSITIVE, 1);
			PlayerPrefs.Save();
		}

		Close();
	}

	public override void OnCloseButtonClick()
	{
		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "close_button", AnalyticsHelper.NAV_ACTION_DISMISSED);

		base.OnCloseButtonClick();
	}
}
