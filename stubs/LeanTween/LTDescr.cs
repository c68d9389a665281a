// Stand-in for the LeanTween tweening library's LTDescr: one tween and its chained settings.
using System;
using UnityEngine;

public class LTDescr
{
	internal GameObject owner;
	internal Vector3 from;
	internal bool useEstimatedTime;

	private float m_time;
	private Func<Vector3> m_getFrom;
	private Action<Vector3> m_apply;
	private Vector3 m_to;
	private Action m_onComplete;
	private LeanTweenType m_ease = LeanTweenType.linear;
	private LeanTweenType m_loopType = LeanTweenType.once;
	private int m_loopCount = 0;
	private float m_delay;
	private float m_passed;
	private bool m_started;
	private bool m_reversed;

	internal LTDescr(GameObject owner, float time, Func<Vector3> getFrom, Action<Vector3> apply, Vector3 to)
	{
		this.owner = owner;
		m_time = time;
		m_getFrom = getFrom;
		m_apply = apply;
		m_to = to;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		m_ease = ease;
		return this;
	}

	// Runs on real (unscaled) time, so it plays while the game is paused.
	public LTDescr setUseEstimatedTime(bool value)
	{
		useEstimatedTime = value;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		m_delay = delay;
		return this;
	}

	// Number of passes (a ping-pong pass is one way); -1 repeats forever.
	public LTDescr setRepeat(int repeat)
	{
		m_loopCount = repeat;
		return this;
	}

	public LTDescr setLoopClamp()
	{
		return SetLoop(LeanTweenType.clamp);
	}

	public LTDescr setLoopPingPong()
	{
		return SetLoop(LeanTweenType.pingPong);
	}

	// A loop with no number of passes set repeats forever.
	private LTDescr SetLoop(LeanTweenType loopType)
	{
		m_loopType = loopType;
		if (m_loopCount == 0)
		{
			m_loopCount = -1;
		}
		return this;
	}

	public LTDescr setLoopType(LeanTweenType loopType)
	{
		m_loopType = loopType;
		return this;
	}

	// Moves the tween on by dt seconds; true when it has finished.
	internal bool Advance(float dt)
	{
		if (m_delay > 0f)
		{
			m_delay -= dt;
			if (m_delay > 0f)
			{
				return false;
			}
			dt = -m_delay;
		}
		if (!m_started)
		{
			m_started = true;
			if (m_getFrom != null)
			{
				from = m_getFrom();
			}
		}

		m_passed += dt;
		float ratio = m_time > 0f ? Mathf.Clamp(m_passed / m_time, 0f, 1f) : 1f;
		Apply(ratio);
		if (ratio < 1f)
		{
			return false;
		}

		// One pass is over.
		if (m_loopCount > 0)
		{
			m_loopCount--;
		}
		if (m_loopCount == 0)
		{
			return true;
		}
		m_passed = 0f;
		if (m_loopType == LeanTweenType.pingPong)
		{
			m_reversed = !m_reversed;
		}
		return false;
	}

	internal void Complete()
	{
		if (m_onComplete != null)
		{
			m_onComplete();
		}
	}

	private void Apply(float ratio)
	{
		float t = Ease(m_reversed ? 1f - ratio : ratio);
		m_apply(new Vector3(from.x + (m_to.x - from.x) * t, from.y + (m_to.y - from.y) * t, from.z + (m_to.z - from.z) * t));
	}

	private float Ease(float t)
	{
		switch (m_ease)
		{
			case LeanTweenType.easeOutExpo:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
			case LeanTweenType.easeOutBounce:
				if (t < 1f / 2.75f)
				{
					return 7.5625f * t * t;
				}
				if (t < 2f / 2.75f)
				{
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				}
				if (t < 2.5f / 2.75f)
				{
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return t;
		}
	}
}
