// Stand-in for the rewarded-video ad network SDK: an ad is always available and plays to its end,
// reporting completion on a later frame.
using System;
using UnityEngine;

public class RewardedVideoAd : MonoBehaviour
{
	private Action<bool> m_onFinished;
	private int m_startFrame;

	public static bool IsAvailable()
	{
		return true;
	}

	public static void Show(Action<bool> onFinished)
	{
		GameObject adObject = new GameObject("RewardedVideoAd");
		RewardedVideoAd ad = adObject.AddComponent<RewardedVideoAd>();
		ad.m_onFinished = onFinished;
		ad.m_startFrame = Time.frameCount;
	}

	private void Update()
	{
		if (Time.frameCount <= m_startFrame)
		{
			return;
		}

		// The ad ran to its end: reward the viewer once and close the ad.
		Action<bool> onFinished = m_onFinished;
		m_onFinished = null;
		Destroy(gameObject);
		if (onFinished != null)
		{
			onFinished(true);
		}
	}
}
