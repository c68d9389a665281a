/*
 * Turns the percent option, scaled by GetScale, into a BigInteger factor expressed in the game's
 * stat denominator. Apply registers that factor as a multiplier under effectId on every target
 * stat, and Remove drops every multiplier with that id.
 */
using System.Collections.Generic;
using Alvedex;

/// <summary>
/// Multiplies the target stat(s) by (100 + percent * count) / 100.
/// </summary>
public class GameplayStatMultiplierEffect : BaseEffect
{
	public override void Apply()
	{
		BigInteger denominator = GameManager.GetDefaultGameStatDenominator();
		// The value is in hundredths of a percent, and negatives are clamped to 0 below. For
		// example, percent 12.5 at scale 2 gives (100 + 25) * 100 = 12500; with a denominator of,
		// say, 10000, the factor is 12500 * 10000 / 10000 = 12500, which is 1.25 times.
		long factorPercent = (long)System.Math.Round((100.0 + GetOptionFloat("percent") * GetScale()) * 100.0);
		BigInteger factor = new BigInteger(System.Math.Max(0L, factorPercent)) * denominator / 10000;
		foreach (string statName in GetTargetStatNames())
		{
			GameplayStatManager.instance.AddGameplayStatMultiplier(statName, new GameplayStatModifier(effectId, factor));
		}
	}

	public override void Remove()
	{
		foreach (string statName in GetTargetStatNames())
		{
			GameplayStatManager.instance.RemoveGameplayStatMultipliersWithId(statName, effectId);
		}
	}

	protected override Dictionary<string, string> GetDescriptionReplacements()
	{
		Dictionary<string, string> replacements = new Dictionary<string, string>();
		replacements.Add("stat", GetLocalizedTargetName());
		replacements.Add("percent", (GetOptionFloat("percent") * GetScale()).ToString("#,##0.##"));
		return replacements;
	}
}
