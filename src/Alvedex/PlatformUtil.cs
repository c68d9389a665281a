/*
 * Thin static checks on Unity's Application. isWeb matches any platform whose enum name contains
 * "Web", so it needs no list of web targets.
 */
using UnityEngine;

namespace Alvedex
{
	// Which platform the game runs on.
	public static class PlatformUtil
	{
		public static bool isWeb
		{
			get { return Application.platform.ToString().Contains("Web"); }
		}

		public static bool isEditor
		{
			get { return Application.isEditor; }
		}

		public static bool isAndroid
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		public static bool isIPhone
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer; }
		}
	}
}
