// Shared by the PlayFab and Kongregate SDK stand-ins (PlayFabHttp, KongregateDispatcher): the SDKs' hidden
// object that runs posted callbacks on a later frame of the player loop, one queue per SDK.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class NextFramePump<T> : MonoBehaviour where T : NextFramePump<T>
{
	private static T s_instance;
	private static readonly Queue<Action> s_pending = new Queue<Action>();

	public static void Post(Action action)
	{
		if (s_instance == null)
		{
			GameObject pump = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(pump);
			s_instance = pump.AddComponent<T>();
		}
		s_pending.Enqueue(action);
	}

	// What the SDK drops when the player is shut down.
	protected abstract void Shutdown();

	void Update()
	{
		// Callbacks posted while these run wait for the next frame.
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

	void OnDestroy()
	{
		s_pending.Clear();
		Shutdown();
		s_instance = null;
	}
}
