/// <summary>
/// One owned investment: how many are owned and how far the current production cycle has run.
/// </summary>
public class InvestmentModel
{
	public int amount;
	// seconds elapsed in the current cycle
	public float productionTime;
}
