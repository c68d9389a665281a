// Stand-in for Unity's Input (headless): no device; a caller queues key ups and mouse downs, seen for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly List<KeyCode> s_queuedKeyUps = new List<KeyCode>();
		private static readonly List<int> s_queuedMouseDowns = new List<int>();
		private static readonly HashSet<KeyCode> s_keyUps = new HashSet<KeyCode>();
		private static readonly HashSet<int> s_mouseDowns = new HashSet<int>();

		// no pointer: the origin
		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		// seen by GetKeyUp during the next frame only
		public static void QueueKeyUp(KeyCode key)
		{
			s_queuedKeyUps.Add(key);
		}

		// seen by GetMouseButtonDown during the next frame only
		public static void QueueMouseDown(int button)
		{
			s_queuedMouseDowns.Add(button);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_keyUps.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_mouseDowns.Contains(button);
		}

		internal static void BeginFrame()
		{
			s_keyUps.Clear();
			s_mouseDowns.Clear();
			s_keyUps.UnionWith(s_queuedKeyUps);
			s_mouseDowns.UnionWith(s_queuedMouseDowns);
			s_queuedKeyUps.Clear();
			s_queuedMouseDowns.Clear();
		}

		internal static void Reset()
		{
			s_queuedKeyUps.Clear();
			s_queuedMouseDowns.Clear();
			s_keyUps.Clear();
			s_mouseDowns.Clear();
		}
	}
}
