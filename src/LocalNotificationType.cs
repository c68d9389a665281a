/// <summary>
/// Kinds of local (device) notifications NotificationsConfig switches on or off.
/// </summary>
public enum LocalNotificationType
{
	ComeBack,
	BonusReady
}
