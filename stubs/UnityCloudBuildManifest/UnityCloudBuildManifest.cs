// Stand-in for the class the cloud build service generates: the build info text, read from the
// build manifest (Resources "UnityCloudBuildManifest", a JSON object of build fields).
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public static class UnityCloudBuildManifest
{
	public static string GetInfoText()
	{
		TextAsset manifest = Resources.Load("UnityCloudBuildManifest") as TextAsset;
		if (manifest == null)
		{
			return "No cloud build manifest.";
		}
		Dictionary<string, object> fields = JsonConvert.DeserializeObject<Dictionary<string, object>>(manifest.text);
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, object> field in fields)
		{
			text.Append(field.Key).Append(": ").Append(field.Value).Append('\n');
		}
		return text.ToString().TrimEnd('\n');
	}
}
