// Stand-in for Unity's UI Image (headless): holds its sprite, type and fill amount.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		private float m_fillAmount = 1f;

		public Sprite sprite { get; set; }
		public Type type { get; set; }

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}

	}
}
