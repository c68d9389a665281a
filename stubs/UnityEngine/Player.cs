// Stand-in for Unity's player loop (headless): the host API. Boot builds scene 0, Step runs frames of simulated time, Shutdown clears all engine state.
using System;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		// simulated seconds per frame (Time.deltaTime before timeScale)
		public static float frameDelta = 1f / 30f;

		public static bool booted { get; private set; }

		// Scene 0 as Unity would load it: one GameObject "GameManager" carrying the GameManager component.
		public static void Boot()
		{
			if(booted)
			{
				Shutdown();
			}
			booted = true;
			Application.isPlaying = true;
			Debug.Log("Player: platform " + Application.platform + ", data path " + Application.persistentDataPath);
			PlayerPrefs.Load();
			LoadScene0();
		}

		internal static void LoadScene0()
		{
			GameObject go = new GameObject("GameManager");
			Type type = TypeFinder.FindComponentType("GameManager");
			if(type != null)
			{
				go.AddComponent(type);
			}
			else
			{
				Debug.LogWarning("Scene 0: no GameManager type in the build; the loop runs with what the build holds.");
			}
		}

		public static void Step(int frames = 1)
		{
			for(int i = 0; i < frames; i++)
			{
				RunFrame();
			}
		}

		// Steps until condition() is true (checked before each frame); false if maxFrames ran out first.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for(int i = 0; i < maxFrames; i++)
			{
				if(condition())
				{
					return true;
				}
				RunFrame();
			}
			return condition();
		}

		private static void RunFrame()
		{
			if(!booted)
			{
				throw new InvalidOperationException("Player.Boot() must run before Player.Step().");
			}
			Time.Advance(frameDelta);
			Input.BeginFrame();
			Lifecycle.RunStarts();
			Lifecycle.RunMessage("Update");
			Coroutines.RunFrame();
			Coroutines.RunInvokes();
			Lifecycle.RunMessage("LateUpdate");
			Coroutines.RunEndOfFrame();
			SceneRegistry.ProcessDestroys();
			SceneManagement.SceneManager.ProcessPendingLoad();
		}

		// Destroys every object (OnDisable/OnDestroy run), saves PlayerPrefs as Unity does on quit, and clears all static engine state.
		public static void Shutdown()
		{
			if(booted)
			{
				SceneRegistry.Clear();
				PlayerPrefs.Save();
			}
			booted = false;
			SceneRegistry.Clear();
			Coroutines.Clear();
			Prefabs.Clear();
			PrefabManifest.Reset();
			Resources.Clear();
			SerializedFields.Clear();
			PrefabCloner.Clear();
			SceneManagement.SceneManager.Reset();
			PlayerPrefs.Unload();
			Input.Reset();
			Time.Reset();
			Application.Reset();
			SystemInfo.Reset();
			QualitySettings.Reset();
			DataFolder.Reset();
			Debug.Clear();
		}
	}
}
