// Stand-in for Unity's SystemInfo (headless): a stable device id kept under the data path, the host's OS and model.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		private static string s_deviceUniqueIdentifier;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if(s_deviceUniqueIdentifier == null)
				{
					string file = Path.Combine(Application.persistentDataPath, "device_id");
					if(File.Exists(file))
					{
						s_deviceUniqueIdentifier = File.ReadAllText(file).Trim();
					}
					if(string.IsNullOrEmpty(s_deviceUniqueIdentifier))
					{
						// Unity derives this id from the device. This stub instead makes a random
						// one and keeps it in a file under persistentDataPath.
						s_deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
						File.WriteAllText(file, s_deviceUniqueIdentifier);
					}
				}
				return s_deviceUniqueIdentifier;
			}
		}

		public static string deviceModel
		{
			get { return IsMobile ? "Headless " + Application.platform : RuntimeInformation.OSArchitecture + " PC"; }
		}

		public static DeviceType deviceType
		{
			get { return IsMobile ? DeviceType.Handheld : DeviceType.Desktop; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		private static bool IsMobile
		{
			get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
		}

		internal static void Reset()
		{
			s_deviceUniqueIdentifier = null;
		}
	}
}
