// Stand-in for Unity's Animator (headless): keeps its parameters (triggers, bools, ints) by name hash; no animation runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<int, object> m_parameters = new Dictionary<int, object>();

		public bool isInitialized
		{
			get { return isActiveAndEnabled; }
		}

		// FNV-1a: the same name always gives the same id
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach(char c in name)
				{
					hash = (hash ^ c) * 16777619;
				}
				return (int)hash;
			}
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_parameters[id] = true; }
		public void ResetTrigger(string name) { m_parameters[StringToHash(name)] = false; }
		public void SetBool(int id, bool value) { m_parameters[id] = value; }
		public void SetInteger(string name, int value) { m_parameters[StringToHash(name)] = value; }
	}
}
