using System.Collections.Generic;

/// <summary>
/// Changes the production interval of the investment(s) by percent * count (-50 = twice as fast).
/// </summary>
public class InvestmentTimeEffect : BaseEffect
{
	public override void Apply()
	{
		float timePercent = GetOptionFloat("percent") * GetScale();
		foreach (string investmentName in GetInvestmentNames())
		{
			InvestmentManager.instance.AddInvestmentTimeModifier(investmentName, effectId, timePercent);
		}
	}

	public override void Remove()
	{
		foreach (string investmentName in GetInvestmentNames())
		{
			InvestmentManager.instance.RemoveInvestmentTimeModifier(investmentName, effectId);
		}
	}

	protected override Dictionary<string, string> GetDescriptionReplacements()
	{
		// Shown as a speed factor, as the rank-up text does: -50 reads "x2".
		float speed = 100.0f / (100.0f + GetOptionFloat("percent") * GetScale());
		Dictionary<string, string> replacements = new Dictionary<string, string>();
		replacements.Add("investment", GetLocalizedInvestmentName());
		replacements.Add("speed", speed.ToString("#,##0.##"));
		return replacements;
	}
}
