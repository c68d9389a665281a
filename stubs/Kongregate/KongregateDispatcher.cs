// Stand-in for the Kongregate SDK's native-to-Unity bridge: the SDK's events reach the game on a later frame of the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using Kongregate.Api.Analytics;
using Kongregate.Api.Statistics;

namespace Kongregate.Api
{
	public class KongregateDispatcher : MonoBehaviour
	{
		private static KongregateDispatcher s_instance;
		private static readonly Queue<Action> s_pending = new Queue<Action>();

		public static void Post(Action action)
		{
			if (s_instance == null)
			{
				GameObject bridge = new GameObject("KongregateDispatcher");
				DontDestroyOnLoad(bridge);
				s_instance = bridge.AddComponent<KongregateDispatcher>();
			}
			s_pending.Enqueue(action);
		}

		void Update()
		{
			// Events posted while these run wait for the next frame.
			for (int count = s_pending.Count; count > 0; count--)
			{
				try
				{
					s_pending.Dequeue()();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// The player is shut down: the SDK and what it recorded go with it.
		void OnDestroy()
		{
			s_pending.Clear();
			KongregateAPI.Shutdown();
			AnalyticsServices.Clear();
			StatisticServices.submitted.Clear();
			s_instance = null;
		}
	}
}
