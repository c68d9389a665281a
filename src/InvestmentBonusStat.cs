using System;
using System.Collections.Generic;
using Alvedex;

/// <summary>
/// Points an investment pays each production cycle: base bonus times the amount owned, raised by
/// the current rank's bonusPercent and by Prestige times investment_bonus_from_prestige_percent.
/// </summary>
public class InvestmentBonusStat : GameplayStat
{
	private InvestmentItemConfig m_config;

	public InvestmentBonusStat(InvestmentItemConfig config, string statName, BigInteger baseBonus) : base(statName, baseBonus)
	{
		m_config = config;
	}

	/// <summary>
	/// Points per second at the current production interval.
	/// </summary>
	public BigInteger perSecStatValue
	{
		get
		{
			float interval = InvestmentManager.instance.GetProductionInterval(m_config);
			long intervalMs = Math.Max(1L, (long)Math.Round(interval * 1000.0));
			return statValue * 1000 / new BigInteger(intervalMs);
		}
	}

	protected override void ApplyBase()
	{
		InvestmentManager investmentManager = InvestmentManager.instance;
		BigInteger value = m_statBase * investmentManager.GetInvestmentAmount(m_config.name);

		// The rank percent, e.g. 100 doubles the payout; kept to two decimals.
		float bonusPercent = investmentManager.GetBonusPercentForRank(m_config, investmentManager.GetCurrentRank(m_config));
		value = value * new BigInteger((long)Math.Round((100.0 + bonusPercent) * 100.0)) / 10000;

		BigInteger denominator = GetDenominator();
		BigInteger prestige = ResourceManager.instance.GetResource("Prestige");
		BigInteger prestigePercent = GameplayStatManager.instance.GetGameplayStatValue("investment_bonus_from_prestige_percent");
		m_statValue = value * (denominator + prestige * prestigePercent) / denominator;
	}

	/// <summary>
	/// Advances the production time by seconds and pays every finished cycle to Points; returns
	/// the Points paid, or null when no cycle finished.
	/// </summary>
	public BigInteger ApplyInvestmentBonus(float seconds, List<string> statSuffixes)
	{
		long cycles = CountCycles(seconds);
		if (cycles <= 0)
		{
			InvestmentManager.instance.ModifyInvestmentProductionTime(m_config.name, seconds);
			return null;
		}

		float productionTime = InvestmentManager.instance.GetInvestmentProductionTime(m_config.name);
		double interval = InvestmentManager.instance.GetProductionInterval(m_config);
		double remainder = (double)productionTime + seconds - cycles * interval;
		InvestmentManager.instance.ModifyInvestmentProductionTime(m_config.name, (float)(remainder - productionTime));

		BigInteger points = statValue * new BigInteger(cycles);
		ResourceManager.instance.ModifyResource("Points", points, statSuffixes);
		return points;
	}

	/// <summary>
	/// The Points that seconds more of production would pay, without paying them; null when no
	/// cycle would finish.
	/// </summary>
	public BigInteger CalculateInvestmentBonus(int seconds)
	{
		long cycles = CountCycles(seconds);
		return (cycles > 0) ? statValue * new BigInteger(cycles) : null;
	}

	private long CountCycles(float seconds)
	{
		if (InvestmentManager.instance.GetInvestmentAmount(m_config.name) <= 0)
		{
			return 0;
		}

		double interval = InvestmentManager.instance.GetProductionInterval(m_config);
		if (interval <= 0.0)
		{
			return 0;
		}

		double productionTime = (double)InvestmentManager.instance.GetInvestmentProductionTime(m_config.name) + seconds;
		return (long)Math.Floor(productionTime / interval);
	}
}
