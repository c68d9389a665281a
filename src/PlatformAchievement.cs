using System.Collections.Generic;

/// <summary>
/// A game achievement and its id on each platform's service, keyed by RuntimePlatform name.
/// </summary>
public class PlatformAchievement
{
	public string name;
	public Dictionary<string, string> achievementIds;
}
