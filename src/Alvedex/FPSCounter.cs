/*
 * Measures frame rate with real time, which time scaling does not affect. Update adds up elapsed
 * time and frames, and once 0.25 s or more has built up it copies both into the last-reading
 * fields and resets. OnGUI draws the average from that copy.
 */
using UnityEngine;

namespace Alvedex
{
	public class FPSCounter : MonoBehaviour
	{
		const float UPDATE_INTERVAL = 0.25f;

		float m_deltaTime = 0.0f;
		float m_frameCount = 0.0f;
		float m_lastUpdate = 0.0f;

		float m_lastDeltaTime = 0.0f;
		float m_lastFrameCount = 0.0f;

		void Start ()
		{
			m_lastUpdate = Time.realtimeSinceStartup;
		}

		void Update ()
		{
			m_deltaTime += Time.realtimeSinceStartup - m_lastUpdate;
			m_frameCount++;
			m_lastUpdate = Time.realtimeSinceStartup;

			if (m_deltaTime >= UPDATE_INTERVAL)
			{
				m_lastDeltaTime = m_deltaTime;
				m_lastFrameCount = m_frameCount;
				m_deltaTime = 0f;
				m_frameCount = 0.0f;
			}
		}

		void OnGUI ()
		{
			int w = Screen.width, h = Screen.height;

			// Nothing is drawn before the first window closes, as there is no reading yet.
			if (m_lastFrameCount == 0)
			{
				return;
			}

			// This is the average over the last window: 0.26 s over 13 frames gives 0.02 s, drawn
			// as 20.0 ms (50 fps).
			float frameTime = m_lastDeltaTime / m_lastFrameCount;
			float ms = frameTime * 1000.0f;
			float fps = 1.0f / frameTime;

			GUIStyle style = new GUIStyle ();

			// Label height and font size are 2% of screen height in integer math, so a 1080-pixel
			// screen gives 21.
			Rect rect = new Rect (0, 0, w, h * 2 / 100);
			style.alignment = TextAnchor.UpperLeft;
			style.fontSize = h * 2 / 100;
			if (fps < 30)
			{
				style.normal.textColor = new Color (0.5f, 0.0f, 0.0f, 1.0f);
			}
			else
			{
				style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
			}
			string text = string.Format ("{0:0.0} ms ({1:0.} fps)", ms, fps);
			GUI.Label (rect, text, style);
		}
	}
}
