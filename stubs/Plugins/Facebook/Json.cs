// Stand-in for the Facebook SDK's MiniJSON: real JSON, handed on to System.Text.Json. Deserialize gives
// objects as Dictionary<string, object>, arrays as List<object>, whole numbers as long, others as double,
// and null for text that is not JSON; Serialize writes dictionaries, lists, strings, numbers and booleans.
using PluginStandIns;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return PluginsJson.Parse(json);
		}

		public static string Serialize(object obj)
		{
			return PluginsJson.Serialize(obj);
		}
	}
}
