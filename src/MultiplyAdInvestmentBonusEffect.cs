/// <summary>
/// While applied, the ad bonus multiplies investment income by 3 instead of 2 (AdManager, AdButton
/// and AnnouncementDialog ask EffectManager.GetEffectsByType).
/// </summary>
public class MultiplyAdInvestmentBonusEffect : BaseEffect
{
}
