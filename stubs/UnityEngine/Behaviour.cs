// Stand-in for Unity's Behaviour (headless): enabled (OnEnable/OnDisable), isActiveAndEnabled.
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		[NonSerialized]
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if(m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				Lifecycle.OnEnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}
}
