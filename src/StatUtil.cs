// Names of the gameplay stats made per investment and per spell ("<kind>:<name>"; the colon keeps
// them apart from the fixed stat names).
public static class StatUtil
{
	public static string GetInvestmentCostStatName(string investmentName)
	{
		return "investment_cost:" + investmentName;
	}

	public static string GetInvestmentBonusStatName(string investmentName)
	{
		return "investment_bonus:" + investmentName;
	}

	public static string GetSpellDurationStatName(string spellName)
	{
		return "spell_duration:" + spellName;
	}

	public static string GetSpellCooldownStatName(string spellName)
	{
		return "spell_cooldown:" + spellName;
	}
}
