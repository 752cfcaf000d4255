using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// Creating and removing scene objects under a parent: a copy of a prefab (or a new object) is
	/// put under the parent at a local position and rotation (a zero rotation counts as none).
	/// </summary>
	public static class Obj
	{
		public static T Create<T>(T prefab, GameObject parent) where T : Component
		{
			return Create(prefab, parent, Vector3.zero, Quaternion.identity);
		}

		public static T Create<T>(T prefab, GameObject parent, Vector3 localPosition) where T : Component
		{
			return Create(prefab, parent, localPosition, Quaternion.identity);
		}

		public static T Create<T>(T prefab, GameObject parent, Vector3 localPosition, Quaternion localRotation) where T : Component
		{
			T instance = Object.Instantiate(prefab, parent != null ? parent.transform : null);
			Place(instance.transform, localPosition, localRotation);
			return instance;
		}

		/// <summary>
		/// A new object holding a new T, under the parent.
		/// </summary>
		public static T Create<T>(GameObject parent) where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			return go.AddComponent<T>();
		}

		public static GameObject CreateGameObject(GameObject prefab, GameObject parent)
		{
			return CreateGameObject(prefab, parent, Vector3.zero, Quaternion.identity);
		}

		public static GameObject CreateGameObject(GameObject prefab, GameObject parent, Vector3 localPosition)
		{
			return CreateGameObject(prefab, parent, localPosition, Quaternion.identity);
		}

		public static GameObject CreateGameObject(GameObject prefab, GameObject parent, Vector3 localPosition, Quaternion localRotation)
		{
			GameObject instance = Object.Instantiate(prefab, parent != null ? parent.transform : null);
			Place(instance.transform, localPosition, localRotation);
			return instance;
		}

		/// <summary>
		/// Destroys the object; for a component, the whole object it sits on.
		/// </summary>
		public static void Destroy(Object obj)
		{
			var component = obj as Component;
			Object.Destroy(component != null ? component.gameObject : obj);
		}

		public static void DestroyChildren(this GameObject parent)
		{
			DestroyChildren(parent.transform);
		}

		public static void DestroyChildren(Component parent)
		{
			Transform transform = parent.transform;
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(transform.GetChild(i).gameObject);
			}
		}

		public static void DeleteChildren(GameObject parent)
		{
			DestroyChildren(parent);
		}

		private static void Place(Transform transform, Vector3 localPosition, Quaternion localRotation)
		{
			transform.localPosition = localPosition;
			transform.localRotation = localRotation.x == 0f && localRotation.y == 0f && localRotation.z == 0f && localRotation.w == 0f ? Quaternion.identity : localRotation;
		}
	}
}
