// Stand-in for Fabric's Crashlytics crash-reporting SDK: keeps the custom keys and the user id it is given.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		private static Dictionary<string, string> m_keys = new Dictionary<string, string>();

		public static IDictionary<string, string> keys
		{
			get { return m_keys; }
		}

		public static string userIdentifier { get; private set; }

		public static void SetKeyValue(string key, string value)
		{
			m_keys[key] = value;
		}

		public static void SetUserIdentifier(string identifier)
		{
			userIdentifier = identifier;
		}
	}
}
