using System;
using System.Collections.Generic;

/// <summary>
/// An effect in data: the effect class name and its options (see BaseEffect).
/// </summary>
[Serializable]
public class EffectConfig
{
	public string effectType;
	public Dictionary<string, object> effectOptions;
}
