/*
 * Keeps a scrollbar invisible until its value moves, then fades it out once it stays still. Start
 * sets the alpha to 0. Each Update compares the value with the last frame's and shows the bar at
 * full alpha on a real move. After HIDE_SCROLLBAR_DELAY of unscaled time without a move, it fades
 * the bar to 0 over TWEEN_TIME.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup), typeof(Scrollbar))]
public class HideScrollbarWhenInactive : MonoBehaviour
{
	private const float TWEEN_TIME = 0.5f;
	private const float HIDE_SCROLLBAR_DELAY = 0.75f;
	private const float EPSILON = 0.01f;

	private Scrollbar m_scrollbar;
	private CanvasGroup m_canvasGroup;
	private float m_prevValue;
	private float m_hideTimer;
	private bool m_hiding;

	private void Start()
	{
		m_scrollbar = gameObject.GetComponent<Scrollbar>();
		if (m_scrollbar == null)
		{
			Debug.LogError(gameObject.name + " does not have a Scrollbar.", gameObject);
		}
		else
		{
			m_prevValue = m_scrollbar.value;
		}

		m_canvasGroup = gameObject.GetComponent<CanvasGroup>();
		if (m_canvasGroup == null)
		{
			Debug.LogError(gameObject.name + " does not have a CanvasGroup.", gameObject);
		}

		SetCanvasGroupAlpha(0);

		m_hideTimer = HIDE_SCROLLBAR_DELAY;
		m_hiding = true;
	}

	private void Update()
	{
		if (m_scrollbar == null)
		{
			return;
		}

		float diff = Mathf.Abs(m_scrollbar.value - m_prevValue);
		// A change must exceed 0.01 to count: 0.30 to 0.32 shows the bar, while 0.30 to 0.305 does
		// not. A jump across the full range of 1 is ignored.
		if (diff > EPSILON && diff < 1f)
		{
			ShowScrollbar();
		}
		m_prevValue = m_scrollbar.value;

		if (!m_hiding)
		{
			m_hideTimer += Time.unscaledDeltaTime;
			if (m_hideTimer >= HIDE_SCROLLBAR_DELAY)
			{
				HideScrollbar();
				m_hiding = true;
			}
		}
	}

	private void SetCanvasGroupAlpha(float alpha)
	{
		if (m_canvasGroup != null)
		{
			m_canvasGroup.alpha = alpha;
		}
	}

	private void ShowScrollbar()
	{
		LeanTween.cancel(gameObject);
		SetCanvasGroupAlpha(1);
		m_hideTimer = 0;
		m_hiding = false;
	}

	private void HideScrollbar()
	{
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, SetCanvasGroupAlpha, 1, 0, TWEEN_TIME).setUseEstimatedTime(true);
	}
}
