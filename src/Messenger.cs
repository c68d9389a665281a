using System;
using System.Collections.Generic;

// Global message bus: listeners registered by event name.
public static class Messenger
{
	private static Dictionary<string, Action> m_listeners = new Dictionary<string, Action>();

	public static void AddListener(string eventType, Action listener)
	{
		Action existing;
		m_listeners.TryGetValue(eventType, out existing);
		m_listeners[eventType] = existing + listener;
	}

	public static bool HasListener(string eventType)
	{
		return m_listeners.ContainsKey(eventType) && m_listeners[eventType] != null;
	}

	public static void Broadcast(string eventType)
	{
		Action listener;
		if (m_listeners.TryGetValue(eventType, out listener) && listener != null)
		{
			listener();
		}
	}
}
