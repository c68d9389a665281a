// Stand-in for Unity's UI Image (headless): holds its sprite and type.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public enum Type
		{
			Simple
		}

		public Sprite sprite { get; set; }
		public Type type { get; set; }
	}
}
