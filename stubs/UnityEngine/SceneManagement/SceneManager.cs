// Stand-in for Unity's SceneManager (headless): the build has one scene (0); loading it at the end of the frame destroys all but DontDestroyOnLoad objects and builds it again.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private static readonly List<AsyncOperation> s_pending = new List<AsyncOperation>();

		public static void LoadScene(int sceneBuildIndex)
		{
			Request(sceneBuildIndex.ToString(), LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Request(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Request(sceneName, mode);
		}

		// An additive load adds nothing (scene 0 is the only scene); a single load of any scene reloads scene 0.
		private static AsyncOperation Request(string scene, LoadSceneMode mode)
		{
			Debug.Log("SceneManager: loading scene " + scene + " (" + mode + ")");
			AsyncOperation operation = new AsyncOperation();
			if(mode == LoadSceneMode.Single)
			{
				operation.m_onActivate = Load;
			}
			s_pending.Add(operation);
			return operation;
		}

		// end of frame, once activation is allowed
		internal static void ProcessPendingLoad()
		{
			foreach(AsyncOperation operation in s_pending.ToArray())
			{
				if(!operation.allowSceneActivation)
				{
					continue;
				}
				s_pending.Remove(operation);
				if(operation.m_onActivate != null)
				{
					operation.m_onActivate();
				}
				operation.isDone = true;
			}
		}

		private static void Load()
		{
			SceneRegistry.DestroySceneObjects();
			Player.LoadScene0();
		}

		internal static void Reset()
		{
			s_pending.Clear();
		}
	}
}
