using System.Collections.Generic;
using Alvedex;

/// <summary>
/// Hires amount * count staffers (an additive on the staffers stat); each pays the click bonus
/// every second.
/// </summary>
public class StafferEffect : BaseEffect
{
	public override void Apply()
	{
		GameplayStatManager.instance.AddGameplayStatAdditive("staffers", new GameplayStatModifier(effectId, GetOptionBigInteger("amount") * GetScale()));
	}

	public override void Remove()
	{
		GameplayStatManager.instance.RemoveGameplayStatAdditiveWithId("staffers", effectId);
	}

	protected override Dictionary<string, string> GetDescriptionReplacements()
	{
		Dictionary<string, string> replacements = new Dictionary<string, string>();
		replacements.Add("amount", BigIntegerUtil.Abbreviate(GetOptionBigInteger("amount") * GetScale(), 3, true));
		replacements.Add("total", BigIntegerUtil.Abbreviate(GameplayStatManager.instance.GetStafferBonus(), 3, true));
		return replacements;
	}
}
