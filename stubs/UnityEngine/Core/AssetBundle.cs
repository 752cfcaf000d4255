// Stand-in for UnityEngine.AssetBundle: a bundle is a folder on disk whose files are its assets (text, and ScriptableObjects as JSON); other assets load as blank placeholders.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private readonly string _folder;

		private AssetBundle(string folder)
		{
			_folder = folder;
			name = Path.GetFileName(folder);
		}

		/// <summary>Null when no bundle folder is at the path, as Unity answers for a missing file.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			return Directory.Exists(path) ? new AssetBundle(path) : null;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		/// <summary>The asset's file is the bundle folder's path + name, with or without its extension; null when none is there.</summary>
		public Object LoadAsset(string name, Type type)
		{
			string path = Path.Combine(_folder, name);
			string dir = Path.GetDirectoryName(path);
			string file = File.Exists(path) ? path : !Directory.Exists(dir) ? null
				: Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(name));
			if (file == null) return null;
			Object asset;
			if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
			{
				asset = new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				asset = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
			}
			else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
			{
				return null;
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type);
			}
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
