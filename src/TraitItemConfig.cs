using System.Collections.Generic;

/// <summary>
/// One trait of a config/traits/&lt;file&gt; list; names are unique across the files.
/// </summary>
public class TraitItemConfig
{
	public string name;
	public string effectType;
	public Dictionary<string, object> effectOptions;
	public List<Dictionary<string, object>> prereqs;
}
