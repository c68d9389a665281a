// Stand-in for the game's native bridge to the OS and the platform's game services (Game Center on
// iOS, Play Games on Android): bundle id and version; every achievement sent, repeats included, and sign-in are recorded.
using System.Collections.Generic;
using UnityEngine;

public static class PlatformBindings
{
	private static List<string> m_unlockedAchievements = new List<string>();

	public static IList<string> unlockedAchievements
	{
		get { return m_unlockedAchievements; }
	}

	private static bool m_signedIn;

	public static string GetBundleIdentifier()
	{
		return Application.bundleIdentifier;
	}

	public static string GetBundleVersion()
	{
		return Application.version;
	}

	public static void UnlockGameCenterAchievement(string achievementId)
	{
		m_unlockedAchievements.Add(achievementId);
	}

	public static bool IsUserGCConnected()
	{
		return m_signedIn;
	}

	public static void SignOutOfGameCenter()
	{
		m_signedIn = false;
	}

	// The platform's sign-in sheet; the player signs in.
	public static void PresentGameCenterLogin()
	{
		m_signedIn = true;
	}
}
