// Stand-in for Unity's QualitySettings (headless): Unity's default level names; nothing is rendered, so a level changes nothing.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static string[] names
		{
			get { return (string[])s_names.Clone(); }
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
		}
	}
}
