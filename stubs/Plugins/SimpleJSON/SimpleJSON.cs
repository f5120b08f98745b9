// Stand-in for SimpleJSON (the small JSON library for Unity): JSON.Parse and the JSONNode members
// the game reads. It parses real JSON through System.Text.Json. A node reads as its string value
// (a number or true/false as written, an object or array as ""); a missing key gives null.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return new JSONNode(JsonNode.Parse(aJSON));
		}
	}

	public class JSONNode
	{
		readonly JsonNode _node;

		internal JSONNode(JsonNode node)
		{
			_node = node;
		}

		public JSONNode this[string aKey]
		{
			get
			{
				JsonObject o = _node as JsonObject;
				JsonNode v;
				if (o == null || !o.TryGetPropertyValue(aKey, out v))
					return null;
				return new JSONNode(v);
			}
		}

		string Value
		{
			get
			{
				if (_node == null)
					return "null";
				switch (_node.GetValueKind())
				{
				case JsonValueKind.String:
					return _node.GetValue<string>();
				case JsonValueKind.Object:
				case JsonValueKind.Array:
					return "";
				default:
					return _node.ToJsonString();
				}
			}
		}

		public static implicit operator string(JSONNode d)
		{
			return ReferenceEquals(d, null) ? null : d.Value;
		}
	}
}
