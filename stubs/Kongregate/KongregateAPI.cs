// Stand-in for the Kongregate SDK's KongregateAPI: settings, readiness and the event listener the SDK sends its events to by SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine;
using Kongregate.Api.Analytics;
using Kongregate.Api.Statistics;

namespace Kongregate.Api
{
	public class KongregateAPI
	{
		public static class Settings
		{
			public static bool WebEnabled;
			public static bool Debug;
			public static string AdjustAppToken;
			public static string AdjustEnvironment;
			public static Dictionary<string, object> AdjustEventTokenMap;
			public static int SwrveAppId;
			public static string SwrveApiKey;
			public static Dictionary<string, object> SwrveConfig;
			public static string ApiDomain;
			public static string PanelOrientationOverride;
		}

		// False: the SDK never gets ready, as when its service cannot be reached; a test may set it.
		public static bool reachable = true;

		private static KongregateAPI s_api;

		private bool m_ready;
		private string m_listenerObject;
		private string m_listenerMethod;

		public MobileServices Mobile { get; private set; }
		public UserServices Services { get; private set; }
		public AnalyticsServices Analytics { get; private set; }
		public StatisticServices Stats { get; private set; }

		private KongregateAPI()
		{
			Mobile = new MobileServices(this);
			Services = new UserServices();
			Analytics = new AnalyticsServices();
			Stats = new StatisticServices();
		}

		public static KongregateAPI GetAPI()
		{
			return s_api;
		}

		// Ready on the next frame, when KONG_API_EVENT_READY is sent.
		public static KongregateAPI Initialize(long gameId, string apiKey)
		{
			KongregateAPI api = new KongregateAPI();
			s_api = api;
			if (reachable)
			{
				api.SendEvent("KONG_API_EVENT_READY", () => api.m_ready = true);
			}
			return api;
		}

		internal static void Shutdown()
		{
			s_api = null;
		}

		public bool IsReady()
		{
			return m_ready;
		}

		public void OnPause()
		{
		}

		public void OnResume()
		{
		}

		public void SetEventListener(string objectName, string methodName)
		{
			m_listenerObject = objectName;
			m_listenerMethod = methodName;
		}

		// On the next frame: runs before, then sends the event to the listener.
		internal void SendEvent(string eventName, Action before = null)
		{
			KongregateDispatcher.Post(() =>
			{
				if (before != null)
				{
					before();
				}
				GameObject listener = m_listenerObject != null ? GameObject.Find(m_listenerObject) : null;
				if (listener != null)
				{
					listener.SendMessage(m_listenerMethod, eventName, SendMessageOptions.DontRequireReceiver);
				}
			});
		}
	}
}
