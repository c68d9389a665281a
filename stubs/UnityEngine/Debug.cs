// Stand-in for Unity's Debug (headless): writes to the console with a prefix; Debug.logged and Debug.messages let a test read the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		private const int MAX_MESSAGES = 100000;

		private static readonly object s_lock = new object();

		// the messages logged since the last Player.Shutdown (the latest 50000 to 100000), as "<LogType>: <text>"
		public static readonly List<string> messages = new List<string>();

		// raised for every message (type, text)
		public static event Action<LogType, string> logged;

		// false stops the console output (the log is still recorded)
		public static bool writeToConsole = true;

		public static void Log(object message)
		{
			Write(LogType.Log, message, null);
		}

		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message, context);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message, null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message, context);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message, null);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message, context);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception, context);
		}

		private static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = type + ": " + text;
			Action<LogType, string> handler;
			lock(s_lock)
			{
				messages.Add(line);
				if(messages.Count > MAX_MESSAGES)
				{
					messages.RemoveRange(0, MAX_MESSAGES / 2);
				}
				if(writeToConsole)
				{
					Console.Out.WriteLine("[frame " + Time.frameCount + "] " + line);
				}
				handler = logged;
			}
			if(handler != null)
			{
				handler(type, text);
			}
		}

		internal static void Clear()
		{
			lock(s_lock)
			{
				messages.Clear();
			}
		}
	}
}
