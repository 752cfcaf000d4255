using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// This class encapsulates the Json.NET serializer
	/// and logs failures instead of throwing.
	/// </summary>
	public class JsonSerialization
	{
		public static string ToJson<T>(T data, bool prettyPrinted = false)
		{
			// Type hinting stays off on this path.
			return ToJson(ref data, prettyPrinted);
		}

		/// <summary>
		/// Serializes an object to JSON.
		/// </summary>
		/// <returns>The serialized object.</returns>
		/// <param name="data">Data to be serialized.</param>
		/// <param name="prettyPrinted">If set to <c>true</c> creates
		/// an indented JSON.</param>
		public static string ToJson<T>(ref T data, bool prettyPrinted = false, bool typeHinting = false)
		{
			// Stays null if serialization throws, so callers get null rather than an exception.
			string json = null;

			try
			{
				var jsonSerializerSettings = new JsonSerializerSettings
				{
					Formatting = prettyPrinted ? Formatting.Indented : Formatting.None,
					TypeNameHandling = typeHinting ? TypeNameHandling.All : TypeNameHandling.None
				};

				json = JsonConvert.SerializeObject(data, jsonSerializerSettings);
			}
			catch
			{
				Debug.LogError("Could not serialize " + typeof(T));
			}

			return json;
		}

		/// <summary>
		/// Deserializes data from the serialized string.
		/// </summary>
		/// <typeparam name="T">The type parameter.</typeparam>
		/// <param name="serializedData">The serialized string.</param>
		public static T FromJson<T>(string serializedData)
		{
			T result;
			if (FromJson<T>(ref serializedData, out result))
			{
				return result;
			}
			return default(T);
		}

		/// <summary>
		/// Returns false with default(T) on null input or any parse error, after logging it.
		/// </summary>
		public static bool FromJson<T>(ref string serializedData, out T result)
		{
			// Only null is rejected here; every other string goes to Json.NET.
			if (serializedData == null)
			{
				Debug.LogError("Tried to deserialze empty / short string");
				result = default(T);
				return false;
			}

			try
			{
				// Reads $type names whatever the serialize side wrote, and allows non-public
				// parameterless constructors.
				result = JsonConvert.DeserializeObject<T>(serializedData, new JsonSerializerSettings { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, TypeNameHandling = TypeNameHandling.All });
				return true;
			}
			catch (Exception e)
			{
				Debug.LogError("--- Could not deserialize " + typeof(T) + " -> [" + e.Message + "]");
				result = default(T);
				return false;
			}
		}

		/// <summary>
		/// Returns null on null input or on invalid JSON, including JSON whose root is not an
		/// object.
		/// </summary>
		public static JObject FromJsonAsJObject(String serializedData)
		{
			if (serializedData == null)
			{
				Debug.LogError("Tried to deserialze empty / short string");
				return null;
			}

			try
			{
				return JObject.Parse(serializedData);
			}
			catch (Exception exception)
			{
				Debug.LogError("--- Could not deserialize to JObject! Reason: " + exception.Message);
				return null;
			}
		}
	}
}
