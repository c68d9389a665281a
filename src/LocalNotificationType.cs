/// <summary>
/// Kinds of local (device) notifications NotificationsConfig switches on or off; the game schedules
/// none, so there are no kinds yet.
/// </summary>
public enum LocalNotificationType
{
}
