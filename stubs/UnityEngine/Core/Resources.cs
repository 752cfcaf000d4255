// Stand-in for UnityEngine.Resources and JsonUtility: data files come from the Resources/ folder beside the build (plain JSON or text); art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		private static string _folder;

		/// <summary>The Resources/ folder: the UNITY_RESOURCES setting, else the nearest Resources/ folder above the program.</summary>
		public static string Folder
		{
			get
			{
				if (_folder != null) return _folder;
				_folder = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
				for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); _folder == null && d != null; d = d.Parent)
				{
					if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
						_folder = Path.Combine(d.FullName, "Resources");
				}
				return _folder ?? (_folder = Path.Combine(AppContext.BaseDirectory, "Resources"));
			}
			set { _folder = value; }
		}

		private static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(dir)) return null;
			string file = Path.GetFileName(path);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file);
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			string file = FindFile(path);
			if (typeof(TextAsset).IsAssignableFrom(type) || (type == typeof(Object) && file != null))
			{
				return file == null ? null : new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (file == null) return null;
				var asset = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
				asset.name = Path.GetFileName(path);
				return asset;
			}
			// A prefab or component path gives null in this stub, whereas Unity loads a prefab
			// stored under Resources.
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			// Any other concrete type gives a blank new object even when no file exists, unlike
			// Unity, which returns null for a missing asset.
			var placeholder = (Object)Activator.CreateInstance(type);
			placeholder.name = Path.GetFileName(path);
			return placeholder;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Folder, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The load runs at once and the request is already complete when returned, unlike
			// Unity, where it finishes over later frames.
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Complete();
			return request;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			var request = new ResourceRequest { asset = Load<T>(path) };
			request.Complete();
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded here; the operation only reports itself complete.
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

	}

	public static class JsonUtility
	{
		private class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true)));
				}
				return members;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return contract;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
		}

		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, Settings); }

		public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, Settings); }

		public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, Settings); }
	}
}
