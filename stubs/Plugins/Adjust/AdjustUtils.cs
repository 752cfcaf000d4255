// Stand-in for the Adjust SDK's AdjustUtils and its bundled SimpleJSON (JSON, JSONNode, JSONClass), read through Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.adjust.sdk
{
	public class JSONNode
	{
		internal readonly JToken Token;

		internal JSONNode(JToken token) { Token = token; }

		internal static JSONNode Wrap(JToken token)
		{
			if (token == null || token.Type == JTokenType.Null)
			{
				return null;
			}
			JObject obj = token as JObject;
			return obj != null ? new JSONClass(obj) : new JSONNode(token);
		}

		public JSONNode this[string key]
		{
			get
			{
				JObject obj = Token as JObject;
				return obj == null ? null : Wrap(obj[key]);
			}
		}

		public JSONClass AsObject { get { return this as JSONClass; } }

		/// <summary>
		/// An object or array gives its compact JSON text here, while in SimpleJSON the Value of an
		/// object or array is an empty string.
		/// </summary>
		public string Value { get { return Token.Type == JTokenType.String ? (string)Token : Token.ToString(Formatting.None); } }
	}

	public class JSONClass : JSONNode
	{
		internal JSONClass(JObject obj) : base(obj) { }

		internal IEnumerable<JProperty> Properties { get { return ((JObject)Token).Properties(); } }
	}

	public static class JSON
	{
		/// <summary>Null when the text is not JSON.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			try
			{
				return JSONNode.Wrap(JToken.Parse(text));
			}
			catch (JsonReaderException)
			{
				return null;
			}
		}
	}

	public static class AdjustUtils
	{
		public const string KeyAdid = "adid";
		public const string KeyMessage = "message";
		public const string KeyTimestamp = "timestamp";
		public const string KeyEventToken = "eventToken";
		public const string KeyWillRetry = "willRetry";
		public const string KeyJsonResponse = "jsonResponse";

		public static string GetJsonString(JSONNode node, string key)
		{
			if (node == null)
			{
				return null;
			}
			JSONNode value = node[key];
			return value == null ? null : value.Value;
		}

		/// <summary>Nested objects become nested dictionaries; every other value its text.</summary>
		public static void WriteJsonResponseDictionary(JSONClass jsonObject, Dictionary<string, object> output)
		{
			foreach (JProperty property in jsonObject.Properties)
			{
				JSONNode value = JSONNode.Wrap(property.Value);
				JSONClass nested = value == null ? null : value.AsObject;
				if (nested != null)
				{
					var dictionary = new Dictionary<string, object>();
					WriteJsonResponseDictionary(nested, dictionary);
					output[property.Name] = dictionary;
				}
				else
				{
					output[property.Name] = value == null ? null : value.Value;
				}
			}
		}

		public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
		{
			return dictionary == null ? string.Empty : JsonConvert.SerializeObject(dictionary, Formatting.None);
		}
	}
}
