/// <summary>
/// Lit while a skill of its endorsement can be levelled up.
/// </summary>
public class EndorsementShowHideButtonNotificationDot : UINotificationDot
{
	public EndorsementItemConfig config { get; set; }

	protected override bool IsLit()
	{
		return config != null && EndorsementManager.instance.CanSkillUpEndorsement(config);
	}
}
