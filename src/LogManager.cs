using UnityEngine;
using System.Collections.Generic;
using System.Text;

// Crash log: keeps the latest breadcrumbs (the player's recent steps); each log sent carries the
// breadcrumbs at the time. Kept across restarts.
public class LogManager : MonoBehaviourSingleton<LogManager>
{
	public const int MAX_BREADCRUMBS = 50;

	public bool initialized { get; private set; }

	public string browserAgent { get; private set; }

	private List<string> m_breadcrumbs = new List<string>();

	public void Initialize()
	{
		if (!initialized)
		{
			DontDestroyOnLoad(gameObject);
			initialized = true;
		}
	}

	public void AddBreadcrumb(string breadcrumb)
	{
		m_breadcrumbs.Add(Time.realtimeSinceStartup.ToString("F2") + " " + breadcrumb);
		if (m_breadcrumbs.Count > MAX_BREADCRUMBS)
		{
			m_breadcrumbs.RemoveAt(0);
		}
	}

	public void SendLog(string message, string stackTrace, LogType logType, Dictionary<string, string> fields)
	{
		StringBuilder log = new StringBuilder();
		log.Append(logType).Append(": ").Append(message).Append('\n');
		if (fields != null)
		{
			foreach (KeyValuePair<string, string> field in fields)
			{
				log.Append(field.Key).Append('=').Append(field.Value).Append('\n');
			}
		}
		if (!string.IsNullOrEmpty(browserAgent))
		{
			log.Append("BrowserAgent=").Append(browserAgent).Append('\n');
		}
		log.Append("Breadcrumbs:\n");
		foreach (string breadcrumb in m_breadcrumbs)
		{
			log.Append("  ").Append(breadcrumb).Append('\n');
		}
		log.Append("StackTrace:\n").Append(stackTrace);
		Debug.Log(log.ToString());
	}

	// Called by the web page (SendMessage) with the browser's user agent.
	public void SetBrowserAgent(string agent)
	{
		browserAgent = agent;
	}
}
