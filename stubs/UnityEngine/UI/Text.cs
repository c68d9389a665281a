// Stand-in for Unity's UI Text (headless): holds its string.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		private string m_text = "";

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}
	}
}
