/// <summary>
/// While applied, investment rows also show their Points per second (InvestmentGridItem asks
/// EffectManager.HasEffectByType).
/// </summary>
public class InvestmentDisplayPerSecondEffect : BaseEffect
{
}
