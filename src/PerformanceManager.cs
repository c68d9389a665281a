using System.Collections;
using UnityEngine;
using Alvedex;

/// <summary>
/// Measures the frame rate once tracking starts and reports the average and the slowest second of
/// every sample period as an "fps" analytics event.
/// </summary>
public class PerformanceManager : MonoBehaviourSingleton<PerformanceManager>
{
	private const float SAMPLE_PERIOD = 60f;

	private bool m_tracking;

	public IEnumerator PreInitialize()
	{
		yield return null;
	}

	public void InitializeTracking()
	{
		if (!m_tracking)
		{
			m_tracking = true;
			StartCoroutine(TrackFPS());
		}
	}

	private IEnumerator TrackFPS()
	{
		while (m_tracking)
		{
			float sampleStart = Time.realtimeSinceStartup;
			float secondStart = sampleStart;
			int sampleFrames = 0;
			int secondFrames = 0;
			float minFPS = float.MaxValue;
			while (Time.realtimeSinceStartup - sampleStart < SAMPLE_PERIOD)
			{
				yield return null;
				sampleFrames++;
				secondFrames++;
				float secondElapsed = Time.realtimeSinceStartup - secondStart;
				if (secondElapsed >= 1f)
				{
					minFPS = Mathf.Min(minFPS, secondFrames / secondElapsed);
					secondStart = Time.realtimeSinceStartup;
					secondFrames = 0;
				}
			}
			float avgFPS = sampleFrames / (Time.realtimeSinceStartup - sampleStart);
			AnalyticsHelper.TrackFPSEvent("sample", minFPS.ToString("0.0"), avgFPS.ToString("0.0"));
		}
	}
}
