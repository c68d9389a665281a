using Alvedex;

/// <summary>
/// Seconds spellName needs after its effect ends before it can be cast again.
/// </summary>
public class SpellCooldownStat : GameplayStat
{
	public SpellCooldownStat(string spellName, string statName, int seconds) : base(statName, new BigInteger(seconds))
	{
	}
}
