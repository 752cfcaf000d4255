// Stand-in for UnityEngine.SceneManagement: loading a scene creates one GameObject holding the scene's root component (the type named
// name + "Root", else name), with each null serialized reference of a UnityEngine.Object type filled by a blank object of the field's type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;

		public string name { get; internal set; }

		public bool isLoaded { get { int h = handle; return h != 0 && SceneManager.Loaded.Any(s => s.handle == h); } }

		public bool IsValid() { return handle != 0; }

		public GameObject[] GetRootGameObjects()
		{
			int h = handle;
			return GameObject.All.Where(g => g.scene.handle == h && g.transform.parent == null && Object.Alive(g)).ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }

		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }

		public override bool Equals(object o) { return o is Scene s && s.handle == handle; }

		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		private static int _nextHandle = 2;
		internal static readonly List<Scene> Loaded = new List<Scene>();
		internal static readonly Scene DontDestroyScene = new Scene { handle = -1, name = "DontDestroyOnLoad" };
		private static Scene _active;
		private static Type[] _types;

		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;

		internal static Scene ActiveSceneForNewObjects
		{
			get
			{
				if (_active.handle == 0) { _active = new Scene { handle = 1, name = "Launcher" }; Loaded.Add(_active); }
				return _active;
			}
		}

		public static Scene GetSceneByName(string name) { return Loaded.FirstOrDefault(s => s.name == name); }

		/// <summary>The scenes loaded now, for the host to print.</summary>
		public static IEnumerable<Scene> LoadedScenes { get { return Loaded.ToArray(); } }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(sceneName, mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			PlayerLoop.OnNextFrame(() =>
			{
				Load(sceneName, mode);
				op.Complete();
			});
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var op = new AsyncOperation();
			PlayerLoop.OnNextFrame(() =>
			{
				Unload(scene);
				op.Complete();
			});
			return op;
		}

		private static void Unload(Scene scene)
		{
			if (!Loaded.Contains(scene)) return;
			foreach (GameObject go in scene.GetRootGameObjects()) go.DestroyNow();
			Loaded.Remove(scene);
			if (_active == scene && Loaded.Count > 0) _active = Loaded[Loaded.Count - 1];
			sceneUnloaded?.Invoke(scene);
		}

		/// <summary>The scene's root type: the MonoBehaviour named name + "Root", else name.</summary>
		public static Type RootType(string sceneName)
		{
			return Scripts().FirstOrDefault(t => t.Name == sceneName + "Root") ?? Scripts().FirstOrDefault(t => t.Name == sceneName);
		}

		private static Type[] Scripts()
		{
			if (_types == null)
			{
				_types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
				{
					try { return a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
				}).Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType).ToArray();
			}
			return _types;
		}

		private static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (Scene s in Loaded.ToArray()) Unload(s);
			}
			var scene = new Scene { handle = _nextHandle++, name = sceneName };
			Loaded.Add(scene);
			Scene previous = _active;
			_active = scene;
			Type rootType = RootType(sceneName);
			if (rootType == null) Debug.LogWarning("Scene '" + sceneName + "' has no root type; it loads empty.");
			else
			{
				var root = new GameObject(sceneName);
				root.SetActive(false);
				Component component = root.AddComponent(rootType);
				FillReferences(component, root);
				root.SetActive(true);
			}
			if (mode == LoadSceneMode.Additive) _active = previous.handle == 0 ? scene : previous;
			sceneLoaded?.Invoke(scene, mode);
		}

		/// <summary>Fills each null serialized reference of a UnityEngine.Object type with a blank object of the field's type; a blank script's own
		/// references are filled in turn (three levels deep), as a scene's objects hold theirs;
		/// null serialized arrays and lists become empty.</summary>
		public static void FillReferences(Component component, GameObject root) { FillReferences(component, root, 3); }

		private static void FillReferences(Component component, GameObject root, int depth)
		{
			for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly || f.IsNotSerialized) continue;
					if (!ReferenceEquals(f.GetValue(component), null)) continue;
					object value = Serialized(f.FieldType, 3);
					if (value == null && typeof(Object).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) value = Blank(f.FieldType, f.Name, root, depth - 1);
					if (value != null) f.SetValue(component, value);
				}
			}
		}

		/// <summary>As Unity's serializer leaves no serialized string, array, list or [Serializable] class null: "", empty, or a new instance
		/// whose own such fields are filled the same way.</summary>
		private static object Serialized(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (depth <= 0 || !type.IsClass || type.IsAbstract || !type.IsSerializable || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return null;
			if ((type.Namespace ?? "").StartsWith("System") || type.GetConstructor(Type.EmptyTypes) == null) return null;
			object instance = Activator.CreateInstance(type);
			FillSerialized(instance, depth - 1);
			return instance;
		}

		/// <summary>Gives a new script or asset its serialized defaults, as Unity does before Awake: no serialized string, array, list or
		/// [Serializable] class field stays null.</summary>
		internal static void FillSerialized(object target, int depth = 3)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly || f.IsNotSerialized) continue;
					if (!ReferenceEquals(f.GetValue(target), null)) continue;
					object value = Serialized(f.FieldType, depth);
					if (value != null) f.SetValue(target, value);
				}
			}
		}

		private static Object Blank(Type type, string name, GameObject root, int depth)
		{
			if (type == typeof(GameObject))
			{
				var go = new GameObject(name);
				go.transform.SetParent(root.transform, false);
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name);
				go.transform.SetParent(root.transform, false);
				Component c = go.AddComponent(type);
				if (c is MonoBehaviour && depth > 0) FillReferences(c, go, depth);
				// A scene's canvas holds its scaler, and the camera it renders through.
				if (c is Canvas canvas)
				{
					go.AddComponent<UI.CanvasScaler>();
					canvas.worldCamera = (Camera)Blank(typeof(Camera), "Camera", go, 0);
				}
				return c;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
			if (type.GetConstructor(Type.EmptyTypes) == null) return null;
			var asset = (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}

		internal static void Reset()
		{
			sceneLoaded = null;
			sceneUnloaded = null;
			Loaded.Clear();
			_active = default(Scene);
		}
	}
}
