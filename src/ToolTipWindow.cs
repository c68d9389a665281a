/*
 * Fades the CanvasGroup's alpha with LeanTween tweens tied to this GameObject. Show, Hide and
 * Reset each cancel the running fade first, so a reversal starts from the current alpha. Awake
 * must have cached the CanvasGroup before any of them is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tooltip box ToolTipManager places beside its source; it fades in on Show and out on Hide.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class ToolTipWindow : MonoBehaviour
{
	private const float FADE_TIME = 0.2f;

	[SerializeField] private Text m_text;

	private CanvasGroup m_canvasGroup;

	private void Awake()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();
	}

	public void Reset()
	{
		LeanTween.cancel(gameObject);
		m_canvasGroup.alpha = 0f;
		SetToolTipText(string.Empty);
	}

	public void SetToolTipText(string text)
	{
		if (m_text != null)
		{
			m_text.text = text;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		LeanTween.cancel(gameObject);
		// Estimated time keeps the fade moving while Time.timeScale is 0.
		LeanTween.value(gameObject, SetAlpha, m_canvasGroup.alpha, 1f, FADE_TIME).setUseEstimatedTime(true);
	}

	public void Hide(Action onComplete)
	{
		LeanTween.cancel(gameObject);
		// Hide leaves the object active. A later Show or Reset cancels this tween, and onComplete
		// then never runs.
		LeanTween.value(gameObject, SetAlpha, m_canvasGroup.alpha, 0f, FADE_TIME).setUseEstimatedTime(true).setOnComplete(onComplete);
	}

	private void SetAlpha(float alpha)
	{
		m_canvasGroup.alpha = alpha;
	}
}
