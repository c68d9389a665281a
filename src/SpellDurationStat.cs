using Alvedex;

/// <summary>
/// Seconds a cast of spellName lasts.
/// </summary>
public class SpellDurationStat : GameplayStat
{
	public SpellDurationStat(string spellName, string statName, int seconds) : base(statName, new BigInteger(seconds))
	{
	}
}
