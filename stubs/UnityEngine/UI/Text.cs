// Stand-in for Unity's UI Text (headless): holds its string and style.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
	}
}
