// Stand-in for the Messenger message-bus script: a global bus of listeners by event name.
using System;
using System.Collections.Generic;

public static class Messenger
{
	private static Dictionary<string, Action> m_listeners = new Dictionary<string, Action>();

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
