// Part of the game server stand-in: JSON text to and from Dictionary<string, object>,
// List<object>, long, double, string, bool and null.
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
	static class Json
	{
		public static object Parse(string text)
		{
			using (JsonDocument doc = JsonDocument.Parse(text))
				return Convert(doc.RootElement);
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = Convert(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(Convert(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Write(object value)
		{
			return JsonSerializer.Serialize(value);
		}
	}
}
