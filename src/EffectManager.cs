using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds effects by type name, applies them and keeps the applied ones so they can be found by
/// type and removed.
/// </summary>
public class EffectManager : MonoBehaviourSingleton<EffectManager>
{
	private List<BaseEffect> m_effects = new List<BaseEffect>();

	public BaseEffect ApplyEffect(string effectType, Dictionary<string, object> effectOptions, string effectId, int count = 1)
	{
		BaseEffect effect = BaseEffect.CreateEffect(effectType, effectOptions, effectId, count);
		effect.Apply();
		m_effects.Add(effect);
		return effect;
	}

	public void RemoveEffect(BaseEffect effect)
	{
		if (effect == null)
		{
			Debug.LogError("effect is null.");
			return;
		}

		effect.Remove();
		m_effects.Remove(effect);
	}

	public bool HasEffectByType(string effectType)
	{
		return m_effects.Exists(effect => effect.effectType == effectType);
	}

	public List<BaseEffect> GetEffectsByType(string effectType)
	{
		return m_effects.FindAll(effect => effect.effectType == effectType);
	}
}
