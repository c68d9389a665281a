using Alvedex;

/// <summary>
/// Points gained during the election and not yet counted as progress: CandidateManager adds them
/// with ModifyBase and clears them with ResetBase once counted.
/// </summary>
public class ElectionFundsStat : GameplayStat
{
	public ElectionFundsStat(string statName) : base(statName, new BigInteger(0))
	{
	}
}
