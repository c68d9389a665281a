// Stand-in for the LeanTween tweening library: tweens of scale, position and plain values that
// advance each frame (run by a LeanTweenRunner made on first use) and call their completion.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
	private static List<LTDescr> m_tweens = new List<LTDescr>();
	private static LeanTweenRunner m_runner = null;

	// Stops every tween on gameObject, without calling its completion.
	public static void cancel(GameObject gameObject)
	{
		m_tweens.RemoveAll(t => t.owner == gameObject);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, time, () => transform.localScale, v => transform.localScale = v, to);
	}

	public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
	{
		return Add(rectTransform.gameObject, time, () => rectTransform.localScale, v => rectTransform.localScale = v, to);
	}

	// Moves the anchored position of rectTransform.
	public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
	{
		return Add(rectTransform.gameObject, time,
			() => new Vector3(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y, 0f),
			v => rectTransform.anchoredPosition = new Vector2(v.x, v.y), to);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, time,
			() => new Vector3(0f, transform.localPosition.y, 0f),
			v => transform.localPosition = new Vector3(transform.localPosition.x, v.y, transform.localPosition.z),
			new Vector3(0f, to, 0f));
	}

	public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
	{
		LTDescr tween = Add(gameObject, time, null, v => { if (onUpdate != null) onUpdate(v.x); }, new Vector3(to, 0f, 0f));
		tween.from = new Vector3(from, 0f, 0f);
		return tween;
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return value(gameObject, null, from, to, time);
	}

	private static LTDescr Add(GameObject owner, float time, Func<Vector3> getFrom, Action<Vector3> apply, Vector3 to)
	{
		EnsureRunner();
		LTDescr tween = new LTDescr(owner, time, getFrom, apply, to);
		m_tweens.Add(tween);
		return tween;
	}

	// A new runner (first use, or after the old one was destroyed) starts with no tweens.
	private static void EnsureRunner()
	{
		if (m_runner == null)
		{
			m_tweens.Clear();
			GameObject go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			m_runner = go.AddComponent<LeanTweenRunner>();
		}
	}

	// Advances every tween; finished ones call their completion and leave the list.
	internal static void Update()
	{
		foreach (LTDescr tween in m_tweens.ToArray())
		{
			if (!m_tweens.Contains(tween))
			{
				continue;
			}
			// A destroyed owner ends its tweens silently.
			if (tween.owner == null)
			{
				m_tweens.Remove(tween);
				continue;
			}
			if (tween.Advance(tween.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime))
			{
				m_tweens.Remove(tween);
				tween.Complete();
			}
		}
	}
}
