// Stand-in for Unity's Debug (headless): writes to the console with a prefix; Debug.logged and Debug.messages let a test read the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		private const int MAX_MESSAGES = 100000;

		// the messages logged since the last Player.Shutdown (the latest 50000 to 100000), as "<LogType>: <text>"
		public static readonly List<string> messages = new List<string>();

		// raised for every message (type, text)
		public static event Action<LogType, string> logged;

		// the context object is not shown
		public static void Log(object message, Object context = null)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message, Object context = null)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message, Object context = null)
		{
			Write(LogType.Error, message);
		}

		public static void LogException(Exception exception, Object context = null)
		{
			Write(LogType.Exception, exception);
		}

		private static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = type + ": " + text;
			messages.Add(line);
			if(messages.Count > MAX_MESSAGES)
			{
				messages.RemoveRange(0, MAX_MESSAGES / 2);
			}
			Console.Out.WriteLine("[frame " + Time.frameCount + "] " + line);
			if(logged != null)
			{
				logged(type, text);
			}
		}
	}
}
