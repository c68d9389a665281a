// Stand-in for Unity's AsyncOperation (headless): progress/isDone of a scene load, held at 0.9 until allowSceneActivation.
using System;

namespace UnityEngine
{
	public class AsyncOperation
	{
		internal Action m_onActivate;

		public bool isDone { get; internal set; }

		public bool allowSceneActivation { get; set; } = true;

		public float progress
		{
			get { return isDone ? 1f : 0.9f; }
		}
	}
}
