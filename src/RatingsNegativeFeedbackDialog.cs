/*
 * Shows the negative-rating follow-up dialog. Populate stores the origin and the rating config and
 * logs an impression. OnAcceptButtonClick then takes the platform's feedback URL from that config,
 * opens it and closes the dialog, so Populate must run before any click.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class RatingsNegativeFeedbackDialog : BaseDialog
{
	public Text messageText;

	private string m_origin;
	private RatingConfig m_ratingConfig;
	
	public void Populate(string origin, RatingConfig ratingConfig)
	{
		m_origin = origin;
		m_ratingConfig = ratingConfig;

		messageText.text = LocalizationManager.instance.GetText("RatingsNegativeFeedbackDialog_Message");

		UncleSamPanel uncleSamPanel = base.gameObject.GetComponentInChildren<UncleSamPanel>();
		if (uncleSamPanel != null)
		{
			uncleSamPanel.ShowUncleSam(UncleSamState.Aggressive_Idle);
		}


		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "ratings_negative_dialog", AnalyticsHelper.NAV_ACTION_IMPRESSION);
	}

	public void OnAcceptButtonClick()
	{
		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "send_to_support", AnalyticsHelper.NAV_ACTION_CLICKED);

		string url = string.Empty;
		// The %%bundleId%% placeholder in the configured URL is replaced with
		// Application.bundleIdentifier. WebGL is matched by a substring of the platform name.
		if (Application.platform == RuntimePlatform.Android)
		{
			url = m_ratingConfig.negativeUrlAndroid.Replace("%%bundleId%%", Application.bundleIdentifier);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			url = m_ratingConfig.negativeUrlIOS.Replace("%%bundleId%%", Application.bundleIdentifier);
		}
		else if(Application.platform.ToString().Contains("WebGLPlayer"))
		{
			url = m_ratingConfig.negativeUrlWeb.Replace("%%bundleId%%", Application.bundleIdentifier);
		}

		// On other platforms url stays empty, so only a log line is written, and the dialog still
		// closes.
		if(!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
		else
		{
			Debug.Log("Platform does not have an external ratings page");
		}

		Close();
	}

	/// <summary>
	/// Logs the dismissal for analytics before the base close runs.
	/// </summary>
	public override void OnCloseButtonClick()
	{
		AnalyticsHelper.TrackNavActionEvent(m_origin, this.GetType().ToString(), "close_button", AnalyticsHelper.NAV_ACTION_DISMISSED);

		base.OnCloseButtonClick();
	}
}
