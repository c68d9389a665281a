using System.Collections.Generic;
using Alvedex;

/// <summary>
/// Adds amount * count to the target stat(s).
/// </summary>
public class GameplayStatAdditiveEffect : BaseEffect
{
	public override void Apply()
	{
		BigInteger amount = GetOptionBigInteger("amount") * GetScale();
		foreach (string statName in GetTargetStatNames())
		{
			GameplayStatManager.instance.AddGameplayStatAdditive(statName, new GameplayStatModifier(effectId, amount));
		}
	}

	public override void Remove()
	{
		foreach (string statName in GetTargetStatNames())
		{
			GameplayStatManager.instance.RemoveGameplayStatAdditiveWithId(statName, effectId);
		}
	}

	protected override Dictionary<string, string> GetDescriptionReplacements()
	{
		Dictionary<string, string> replacements = new Dictionary<string, string>();
		replacements.Add("stat", GetLocalizedTargetName());
		replacements.Add("amount", BigIntegerUtil.Abbreviate(GetOptionBigInteger("amount") * GetScale(), 3, true));
		return replacements;
	}
}
