/// <summary>
/// While applied, a candidate at 100% is elected without a click when the next level is at most
/// the best level reached before (CandidateDialog asks EffectManager.HasEffectByType).
/// </summary>
public class CandidateAutoElectEffect : BaseEffect
{
}
