using System.Collections;

/// <summary>
/// Local (device) notifications. Nothing in the game schedules one, so its start-up step has nothing
/// to prepare.
/// </summary>
public class NotificationManager : MonoBehaviourSingleton<NotificationManager>
{
	public IEnumerator PreInitialize()
	{
		yield return null;
	}
}
