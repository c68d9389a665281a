using System.Collections.Generic;
using Alvedex;

/// <summary>
/// A gameplay value: the base (ApplyBase) plus the additives, times the multipliers (fixed point
/// over GameManager.GetDefaultGameStatDenominator()). It is recomputed every frame and on every
/// change, and on first read.
/// </summary>
public class GameplayStat
{
	public string statName { get; private set; }

	public BigInteger statValue
	{
		get
		{
			if (!m_calculated)
			{
				Recalculate();
			}
			return m_statValue;
		}
	}

	protected BigInteger m_statBase;
	protected BigInteger m_statValue;

	private BigInteger m_initialBase;
	private bool m_calculated;
	private List<GameplayStatModifier> m_additives = new List<GameplayStatModifier>();
	private List<GameplayStatModifier> m_multipliers = new List<GameplayStatModifier>();

	public GameplayStat(string statName, BigInteger statBase)
	{
		this.statName = statName;
		m_initialBase = (statBase == null) ? new BigInteger(0) : statBase;
		m_statBase = m_initialBase;
		m_statValue = m_statBase;
	}

	/// <summary>
	/// Sets m_statValue to the value before modifiers.
	/// </summary>
	protected virtual void ApplyBase()
	{
		m_statValue = m_statBase;
	}

	public void Update()
	{
		Recalculate();
	}

	public void LateUpdate()
	{
		Recalculate();
	}

	public void ModifyBase(BigInteger delta)
	{
		m_statBase = m_statBase + delta;
		Recalculate();
	}

	public void ResetBase()
	{
		m_statBase = m_initialBase;
		Recalculate();
	}

	public void AddMultiplier(GameplayStatModifier mod)
	{
		m_multipliers.Add(mod);
		Recalculate();
	}

	public void RemoveMultipliersWithId(string id)
	{
		m_multipliers.RemoveAll(mod => mod.id == id);
		Recalculate();
	}

	public void AddAdditive(GameplayStatModifier mod)
	{
		m_additives.Add(mod);
		Recalculate();
	}

	public void RemoveAdditivesWithId(string id)
	{
		m_additives.RemoveAll(mod => mod.id == id);
		Recalculate();
	}

	protected static BigInteger GetDenominator()
	{
		BigInteger denominator = GameManager.GetDefaultGameStatDenominator();
		return (denominator == null || denominator <= 0) ? new BigInteger(1) : denominator;
	}

	private void Recalculate()
	{
		m_calculated = true;
		ApplyBase();

		BigInteger value = (m_statValue == null) ? new BigInteger(0) : m_statValue;
		foreach (GameplayStatModifier mod in m_additives)
		{
			value += mod.value;
		}

		if (m_multipliers.Count > 0)
		{
			// All factors are multiplied in before the single division, so no step truncates.
			BigInteger numerator = new BigInteger(1);
			foreach (GameplayStatModifier mod in m_multipliers)
			{
				numerator = numerator * mod.value;
			}
			value = value * numerator / MathBigInteger.Pow(GetDenominator(), m_multipliers.Count);
		}

		m_statValue = value;
	}
}
