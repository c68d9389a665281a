// Stand-in for Unity's UI Toggle (headless): isOn and onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_isOn;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if(m_isOn != value)
				{
					m_isOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}
}
