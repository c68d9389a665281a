// Stand-in for Unity's Application (headless): platform from GAME_PLATFORM, persistentDataPath from GAME_DATA_PATH, never the editor; OpenURL/ExternalEval are logged, OpenURL recorded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		// every URL passed to OpenURL since the last Player.Shutdown
		public static readonly List<string> openedURLs = new List<string>();

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying { get; internal set; }

		// GAME_PLATFORM: desktop (default), web, android, iphone
		public static RuntimePlatform platform
		{
			get
			{
				string setting = (Environment.GetEnvironmentVariable("GAME_PLATFORM") ?? "").Trim().ToLowerInvariant();
				switch(setting)
				{
					case "web":
						return RuntimePlatform.WebGLPlayer;
					case "android":
						return RuntimePlatform.Android;
					case "iphone":
						return RuntimePlatform.IPhonePlayer;
					case "":
					case "desktop":
						if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
						{
							return RuntimePlatform.WindowsPlayer;
						}
						if(RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
						{
							return RuntimePlatform.OSXPlayer;
						}
						return RuntimePlatform.LinuxPlayer;
					default:
						throw new ArgumentException("GAME_PLATFORM must be desktop, web, android or iphone, not '" + setting + "'.");
				}
			}
		}

		// GAME_DATA_PATH, else the folder "userdata" under the current directory
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if(string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
				}
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				string english = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
				return Enum.TryParse(english, out language) ? language : SystemLanguage.English;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string bundleIdentifier
		{
			get { return "com.game.idle"; }
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		// the page's scripts (stand-ins of page services, e.g. the Kreds checkout) run each evaluated script
		public static event Action<string> externalEvalListeners;

		public static void ExternalEval(string script)
		{
			Debug.Log("Application.ExternalEval: " + script);
			if(externalEvalListeners != null)
			{
				externalEvalListeners(script);
			}
		}

		// the host stops the loop when asked to quit
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}

		public static bool quitRequested { get; internal set; }

		internal static void Reset()
		{
			openedURLs.Clear();
			quitRequested = false;
			isPlaying = false;
		}
	}
}
