using System.Collections.Generic;

/// <summary>
/// The content server's manifest.json: bundle versions, named groups of bundles, and the client
/// versions whose built-in data the bundles patch.
/// </summary>
public class ContentManifest
{
	public Dictionary<string, int> bundles;
	public Dictionary<string, List<string>> groups;
	public List<string> patchedClientVersions;
}
