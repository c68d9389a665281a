/*
 * Holds one effect's type, options, id and clamped level, and applies it once through
 * EffectManager. It keeps the returned BaseEffect so that Remove undoes exactly that instance.
 * Apply and Remove are each guarded, so calling either one again does nothing until the other has
 * run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An endorsement skill's effect at a level: the effect type applied with count = level (clamped to
/// 1..maxLevel), through EffectManager.
/// </summary>
public class EndorsementEffect
{
	public string effectType { get; private set; }
	public Dictionary<string, object> effectOptions { get; private set; }
	public string effectId { get; private set; }
	public int level { get; private set; }

	private BaseEffect m_effect;

	public static EndorsementEffect CreateEffect(string effectType, Dictionary<string, object> effectOptions, string effectId, int level, int maxLevel)
	{
		EndorsementEffect effect = new EndorsementEffect();
		effect.effectType = effectType;
		effect.effectOptions = effectOptions;
		effect.effectId = effectId;
		// maxLevel below 1 counts as 1. With maxLevel 5, level 0 gives 1 and level 9 gives 5.
		effect.level = Mathf.Clamp(level, 1, System.Math.Max(1, maxLevel));
		return effect;
	}

	public void Apply()
	{
		if (m_effect == null)
		{
			m_effect = EffectManager.instance.ApplyEffect(effectType, effectOptions, effectId, level);
		}
	}

	public void Remove()
	{
		if (m_effect != null)
		{
			EffectManager.instance.RemoveEffect(m_effect);
			m_effect = null;
		}
	}

	public string GetLocalizedDescription()
	{
		// Builds a separate effect only to read its text, so this works whether or not Apply has
		// run.
		return BaseEffect.CreateEffect(effectType, effectOptions, effectId, level).GetLocalizedDescription();
	}
}
