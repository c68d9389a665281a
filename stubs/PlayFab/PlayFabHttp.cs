// Stand-in for the PlayFab client SDK's request pump (PlayFabHttp): answers reach their callbacks on a later frame of the player loop, as the SDK's do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab
{
	public class PlayFabHttp : MonoBehaviour
	{
		private static PlayFabHttp s_instance;
		private static readonly Queue<Action> s_pending = new Queue<Action>();

		public static void Post(Action answer)
		{
			if (s_instance == null)
			{
				GameObject pump = new GameObject("PlayFabHttp");
				DontDestroyOnLoad(pump);
				s_instance = pump.AddComponent<PlayFabHttp>();
			}
			s_pending.Enqueue(answer);
		}

		void Update()
		{
			// Answers posted while these run wait for the next frame.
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

		// The player is shut down: the client's session ends with it.
		void OnDestroy()
		{
			s_pending.Clear();
			PlayFabClientAPI.LogOut();
			s_instance = null;
		}
	}
}
