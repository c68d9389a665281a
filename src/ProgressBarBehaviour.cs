using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar filled to currentValue / maxValue. Setting tweenValue animates currentValue to it; the
/// label shows textFormatter(this) when a formatter is set.
/// </summary>
public class ProgressBarBehaviour : MonoBehaviour
{
	public delegate string TextFormatDelegate(ProgressBarBehaviour progressBar);

	/// <summary>
	/// Seconds a tween takes to cross the whole bar.
	/// </summary>
	private const float TWEEN_TIME = 0.5f;

	[SerializeField] private RectTransform fill;
	[SerializeField] private Text label;

	public TextFormatDelegate textFormatter;
	public bool wholeNumbers;

	private float m_maxValue = 1f;
	private float m_currentValue;
	private float m_tweenTarget;
	private bool m_tweening;

	public float maxValue
	{
		get
		{
			return m_maxValue;
		}
		set
		{
			m_maxValue = value;
			Refresh();
		}
	}

	/// <summary>
	/// Setting it stops a running tween.
	/// </summary>
	public float currentValue
	{
		get
		{
			return m_currentValue;
		}
		set
		{
			m_tweening = false;
			SetValue(value);
		}
	}

	public float tweenValue
	{
		get
		{
			return m_tweenTarget;
		}
		set
		{
			m_tweenTarget = value;
			m_tweening = true;
		}
	}

	private void Update()
	{
		if (m_tweening)
		{
			float step = Mathf.Abs(m_maxValue) * Time.deltaTime / TWEEN_TIME;
			float delta = m_tweenTarget - m_currentValue;
			if (Mathf.Abs(delta) <= step)
			{
				m_tweening = false;
				SetValue(m_tweenTarget);
			}
			else
			{
				SetValue(m_currentValue + (delta > 0 ? step : -step));
			}
		}
	}

	private void SetValue(float value)
	{
		m_currentValue = wholeNumbers ? (float)Math.Round(value) : value;
		Refresh();
	}

	private void Refresh()
	{
		if (fill != null)
		{
			float ratio = m_maxValue > 0 ? Mathf.Clamp(m_currentValue / m_maxValue, 0f, 1f) : 0f;
			fill.localScale = new Vector3(ratio, 1f, 1f);
		}

		Text text = label != null ? label : GetComponentInChildren<Text>();
		if (text != null && textFormatter != null)
		{
			text.text = textFormatter(this);
		}
	}
}
