using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds which local notification types are on, starting from NotificationsConfig.enabledInitially.
/// </summary>
public class NotificationManager : MonoBehaviourSingleton<NotificationManager>
{
	private NotificationsConfig m_config;
	private Dictionary<LocalNotificationType, bool> m_enabled = new Dictionary<LocalNotificationType, bool>();

	public IEnumerator PreInitialize()
	{
		m_config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<NotificationsConfig>("config", "notifications");
		m_enabled.Clear();
		if (m_config != null && m_config.enabledInitially != null)
		{
			foreach (KeyValuePair<LocalNotificationType, bool> entry in m_config.enabledInitially)
			{
				m_enabled[entry.Key] = entry.Value;
			}
		}
		yield return null;
	}
}
