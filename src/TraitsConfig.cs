using System.Collections.Generic;

/// <summary>
/// config/traits: the trait files under config/traits and the candidate levels, ascending, that
/// each unlock one trait slot.
/// </summary>
public class TraitsConfig
{
	public List<string> traits;
	public List<int> candidateLevelUnlocks;
}
