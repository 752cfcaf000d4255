// Stand-in for UnityEngine.GameObject: components, AddComponent (runs Awake and OnEnable), GetComponent(s)[InChildren|InParent], SetActive, transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();
		internal readonly List<Component> Components = new List<Component>();
		private bool _activeSelf = true;
		private Transform _transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			scene = SceneManager.ActiveSceneForNewObjects;
			All.Add(this);
			// Every object gets a RectTransform here, where Unity gives a plain Transform to
			// objects not made for UI.
			_transform = new RectTransform();
			Attach(_transform);
			foreach (Type t in components) AddComponent(t);
		}

		public Scene scene { get; internal set; }

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			bool nowActive = activeInHierarchy;
			if (wasActive != nowActive) PropagateActive(nowActive);
		}

		internal void PropagateActive(bool nowActive)
		{
			foreach (Component c in Components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					if (nowActive) mb.Activate();
					else mb.Deactivate();
				}
			}
			foreach (Transform child in _transform.Children.ToArray())
			{
				if (child.gameObject._activeSelf) child.gameObject.PropagateActive(nowActive);
			}
		}

		private void Attach(Component c)
		{
			c.SetGameObject(this);
			Components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return _transform;
			// As in Unity, the components a [RequireComponent] names are added first when missing.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
				{
					if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.name = name;
			Attach(c);
			if (c is MonoBehaviour mb)
			{
				SceneManager.FillSerialized(mb);
				PlayerLoop.Register(mb);
				if (activeInHierarchy) mb.Activate();
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c)); }

		public Component GetComponent(string type) { return Components.FirstOrDefault(c => c.GetType().Name == type && Alive(c)); }

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>() { return Components.Where(c => c is T && Alive(c)).Cast<T>().ToArray(); }

		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public Component GetComponentInChildren(Type type)
		{
			return Walk(this, false).SelectMany(g => g.Components).FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c));
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Walk(this, includeInactive).SelectMany(g => g.Components).Where(c => c is T && Alive(c)).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		/// <summary>
		/// includeInactive is ignored and inactive parents are searched too; Unity leaves them out
		/// unless it is true.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (Transform t = _transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		private static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !root.activeInHierarchy) yield break;
			yield return root;
			foreach (Transform child in root._transform.Children.ToArray())
			{
				foreach (GameObject g in Walk(child.gameObject, includeInactive)) yield return g;
			}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		/// <summary>
		/// With no receiver this does nothing, where Unity by default logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in Components.ToArray())
			{
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}

		/// <summary>
		/// Matches the whole name only; Unity also accepts a path with '/' separators.
		/// </summary>
		public static GameObject Find(string name) { return All.FirstOrDefault(g => g.name == name && g.activeInHierarchy && Alive(g)); }

		/// <summary>
		/// Any unmatched tag gives null here; Unity throws when the tag is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return All.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy && Alive(g)); }

		internal override void DestroyNow()
		{
			if (_destroyed || Destroying) return;
			Destroying = true;
			foreach (Transform child in _transform.Children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in Components.ToArray()) c.DestroyNow();
			_transform.SetParent(null);
			_destroyed = true;
			All.Remove(this);
		}

		internal bool Destroying { get; private set; }

		internal void RemoveComponent(Component c) { Components.Remove(c); }

		/// <summary>Copies a hierarchy as Instantiate does: references inside the copied hierarchy point at the copies.</summary>
		internal static GameObject CloneHierarchy(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
			}
			copy.name = original.name + "(Clone)";
			copy._transform.SetParent(parent, false);
			if (parent == null) copy.scene = SceneManager.ActiveSceneForNewObjects;
			foreach (GameObject g in Walk(copy, true).ToArray())
			{
				foreach (Component c in g.Components.ToArray())
				{
					if (c is MonoBehaviour mb)
					{
						PlayerLoop.Register(mb);
						if (g.activeInHierarchy) mb.Activate();
					}
				}
			}
			return copy;
		}

		private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = (GameObject)original.ShallowCopy();
			typeof(GameObject).GetField("Components", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, new List<Component>());
			map[original] = copy;
			All.Add(copy);
			foreach (Component c in original.Components)
			{
				Component cc = (Component)c.ShallowCopy();
				cc.ResetForCopy();
				map[c] = cc;
				copy.Attach(cc);
				if (c is Transform t) copy._transform = (Transform)cc;
			}
			foreach (Transform child in original._transform.Children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy._transform.SetParent(copy._transform, false);
			}
			return copy;
		}

		private static void Remap(object target, Dictionary<Object, Object> map)
		{
			// Every instance field below Component is scanned, private or not, serialized or not;
			// Unity's Instantiate remaps only serialized references.
			for (Type type = target.GetType(); type != null && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(target);
					if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(target, mapped);
					else if (value is Object[] array && array.Length > 0)
					{
						Array copy = (Array)array.Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
						}
						f.SetValue(target, copy);
					}
					else if (value is IList list && !(value is Array) && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						IList copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
						f.SetValue(target, copy);
					}
				}
			}
		}
	}
}
