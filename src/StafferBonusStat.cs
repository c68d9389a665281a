/// <summary>
/// Gameplay stat whose value is the click bonus times the "staffers" stat, recomputed in ApplyBase.
/// ApplyStafferBonus multiplies that value by elapsed seconds and adds the product to the "Points"
/// resource.
/// </summary>
public class StafferBonusStat : GameplayStat {
	public StafferBonusStat(string statName, Alvedex.BigInteger statBase) : base(statName, statBase) {}

	/// <summary>
	/// Returns null, not zero, when secondsToProcess is zero or negative; for example, 10 seconds
	/// at a value of 3 gives 30.
	/// </summary>
	public Alvedex.BigInteger CalculateStafferBonus(Alvedex.BigInteger secondsToProcess) {
		Alvedex.BigInteger statBonus = null;
		if (secondsToProcess > 0) {
			statBonus = secondsToProcess * statValue;
		}
		return statBonus;
	}

	public Alvedex.BigInteger ApplyStafferBonus(Alvedex.BigInteger secondsToProcess, System.Collections.Generic.List<string> statSuffixes) {
		Alvedex.BigInteger statBonus = CalculateStafferBonus(secondsToProcess);
		// Null means no seconds were processed, so the resource is left unchanged and null goes
		// back to the caller.
		if (statBonus != null) {
			MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Points", statBonus, statSuffixes);
		}
		return statBonus;
	}

	protected override void ApplyBase() {
		Alvedex.BigInteger numStaffers = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue("staffers");
		// A zero or negative staffer count sets the value to zero instead of multiplying.
		if (numStaffers > 0) {
			m_statValue = MonoBehaviourSingleton<GameplayStatManager>.instance.GetClickBonus() * numStaffers;
		}
		else {
			m_statValue = new Alvedex.BigInteger(0L);
		}
	}
}
