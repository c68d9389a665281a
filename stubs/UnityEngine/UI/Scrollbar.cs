// Stand-in for Unity's UI Scrollbar (headless): value held 0..1.
namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		private float m_value;

		public float value
		{
			get { return m_value; }
			set { m_value = Mathf.Clamp01(value); }
		}
	}
}
