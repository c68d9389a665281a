// Stand-in for Unity's QualitySettings (headless): Unity's default level names and the current level.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static string[] names
		{
			get { return (string[])s_names.Clone(); }
		}

		private static int s_level = 3;

		public static int GetQualityLevel()
		{
			return s_level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			if(index >= 0 && index < s_names.Length)
			{
				s_level = index;
			}
		}

		internal static void Reset()
		{
			s_level = 3;
		}
	}
}
