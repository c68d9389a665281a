// Stand-in for Unity's UI Button (headless): onClick; a caller presses it with Press() (runs only when active and interactable).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}
}
