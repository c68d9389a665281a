// Stand-in for Unity's player loop (headless): the host API. Boot builds scene 0, Step runs frames of simulated time, Shutdown clears all engine state.
using System;

namespace UnityEngine
{
	public static class Player
	{
		// simulated seconds per frame (Time.deltaTime before timeScale)
		public static float frameDelta = 1f / 30f;

		private static bool s_booted;

		// Scene 0 as Unity would load it: one GameObject "GameManager" carrying the GameManager component.
		public static void Boot()
		{
			if(s_booted)
			{
				Shutdown();
			}
			s_booted = true;
			Application.isPlaying = true;
			Debug.Log("Player: platform " + Application.platform + ", data path " + Application.persistentDataPath);
			LoadScene0();
		}

		internal static void LoadScene0()
		{
			new GameObject("GameManager").AddComponent(TypeFinder.FindComponentType("GameManager"));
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
			if(!s_booted)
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
			SceneRegistry.Clear();
			if(s_booted)
			{
				PlayerPrefs.Save();
			}
			s_booted = false;
			Coroutines.Clear();
			Prefabs.Clear();
			Resources.Clear();
			SceneManagement.SceneManager.Reset();
			PlayerPrefs.Unload();
			Input.Reset();
			Time.Reset();
			Application.Reset();
			SystemInfo.Reset();
			Debug.messages.Clear();
		}
	}
}
