/// <summary>
/// Gameplay stat that passes its name and base value straight to GameplayStat.
/// </summary>
public class ClickBonusStat : GameplayStat {
	public ClickBonusStat(string statName, Alvedex.BigInteger statBase) : base(statName, statBase) {}
}
