using Newtonsoft.Json;

// JSON text helpers.
public static class JsonUtil
{
	// Indented JSON of obj, for reading by people.
	public static string ConvertToJSONStringReadable(object obj)
	{
		return JsonConvert.SerializeObject(obj, Formatting.Indented);
	}
}
