/*
 * Persists model objects in PlayerPrefs as JSON inside an envelope that carries a format version.
 * Save serializes the object, wraps it through VersionedData and writes it under a prefixed key.
 * LoadOrCreate and LoadInto read that key back and use the payload only when the stored version
 * matches. Otherwise the caller gets a fresh model, or the object is left untouched.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
	public class VersionedData : Alsanor.Services.Core.Data.ISbsData
	{
		public VersionedData (string data, int formatVersion)
		{
			Data = data;
			FormatVersion = formatVersion;
		}

		public string Data { get; set; }

		public int FormatVersion { get; set; }

		public static string Serialize (string data, int formatVersion)
		{
			return JsonConvert.SerializeObject (new VersionedData (data, formatVersion));
		}

		public static VersionedData Deserialize (string serialized)
		{
			// A missing key, empty text or JSON that fails to parse all yield null; parse errors
			// are logged rather than thrown.
			if (string.IsNullOrEmpty (serialized)) {
				return null;
			}
			
			VersionedData versionedData = null;
			try
			{
				versionedData = JsonConvert.DeserializeObject<VersionedData> (serialized);
			}
			catch(Exception e)
			{
				WooDebug.LogException(e, "Error in VersionedData Deserialize");
			}

			if (versionedData == null) {
				return null;
			}

			return versionedData;
		}
	}

	public abstract class CommonSerializer<TModel> where TModel : class, new()
	{
		const string StoragePrefix = "ddu_";

		protected CommonSerializer ()
		{
		}

		[JsonIgnore]
		protected virtual int FormatVersion { get { return 1; } }

		/// <summary>
		/// On a missing key, a version mismatch or a malformed payload, this returns a new TModel
		/// rather than null. It compares against the version argument, not FormatVersion. Only
		/// JsonReaderException is caught, so other deserialization exceptions propagate.
		/// </summary>
		public static TModel LoadOrCreate (string storeName, int version = 1, JsonSerializerSettings settings = null)
		{
			VersionedData versionedData = VersionedData.Deserialize (PlayerPrefs.GetString (StoragePrefix + storeName));

			TModel loadedData = default(TModel);

			if (versionedData != null && versionedData.FormatVersion == version)
			{
				try
				{
					loadedData = JsonConvert.DeserializeObject<TModel>(versionedData.Data, settings);
				}
				catch(JsonReaderException e)
				{
					WooDebug.LogError ("Data Loading", e.ToString ());
					loadedData = new TModel();
				}
			}
			else
			{
				loadedData = new TModel();
			}

			return loadedData;
		}

		// like JsonUtility.FromJsonOverwrite
		// https://github.com/JamesNK/Newtonsoft.Json/issues/489
		public void LoadInto (string storeName)
		{
			VersionedData versionedData = VersionedData.Deserialize (PlayerPrefs.GetString (StoragePrefix + storeName));

			// Compares against the instance's FormatVersion. On a mismatch the object keeps its
			// current field values.
			if (versionedData != null && versionedData.FormatVersion == FormatVersion)
			{
				JsonConvert.PopulateObject (versionedData.Data, this);
			}
		}

		public void Save (string storeName, JsonSerializerSettings settings = null)
		{
			// The model is serialized to a string, then serialized again inside the envelope, so
			// Data holds escaped JSON text.
			string versionedJson = VersionedData.Serialize (JsonConvert.SerializeObject (this, settings), FormatVersion);
			PlayerPrefs.SetString (StoragePrefix + storeName, versionedJson);
			PlayerPrefs.Save ();

			WooDebug.Log("[STORAGE] saved: " + storeName);
		}

		public static void Delete(string storeName)
		{
			PlayerPrefs.DeleteKey (StoragePrefix + storeName);
			PlayerPrefs.Save ();
		}
	}
}
