// Stand-in for the player's data folder (headless): "data" next to the executable, else the nearest data/ above the current directory.
using System;
using System.IO;

namespace UnityEngine
{
	internal static class DataFolder
	{
		private static string s_path;

		internal static string path
		{
			get
			{
				if(s_path == null)
				{
					s_path = Locate();
				}
				return s_path;
			}
		}

		private static string Locate()
		{
			string beside = Path.Combine(AppContext.BaseDirectory, "data");
			if(Directory.Exists(Path.Combine(beside, "Resources")))
			{
				return beside;
			}
			for(DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "data");
				if(Directory.Exists(Path.Combine(candidate, "Resources")))
				{
					return candidate;
				}
			}
			return beside;
		}
	}
}
