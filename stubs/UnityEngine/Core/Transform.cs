// Stand-in for UnityEngine.Transform and RectTransform: a plain hierarchy with plain value fields.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal List<Transform> Children = new List<Transform>();
		private Transform _parent;

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		internal override void ResetForCopy() { Children = new List<Transform>(); _parent = null; }

		public Transform parent { get { return _parent; } set { SetParent(value); } }

		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public int childCount { get { return Children.Count; } }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == _parent) return;
			Vector3 worldPos = position;
			bool wasActive = gameObject != null && gameObject.activeInHierarchy;
			_parent?.Children.Remove(this);
			_parent = newParent;
			if (newParent != null)
			{
				newParent.Children.Add(this);
				if (gameObject != null) gameObject.scene = newParent.gameObject.scene;
			}
			if (worldPositionStays) position = worldPos;
			bool nowActive = gameObject != null && gameObject.activeInHierarchy;
			if (gameObject != null && wasActive != nowActive && gameObject.activeSelf) gameObject.PropagateActive(nowActive);
		}

		public Transform GetChild(int index) { return Children[index]; }

		public int GetSiblingIndex() { return _parent == null ? 0 : _parent.Children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			_parent.Children.Remove(this);
			_parent.Children.Insert(Mathf.Clamp(index, 0, _parent.Children.Count), this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in current.Children)
				{
					if (c.gameObject.name == part) { next = c; break; }
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		/// <summary>
		/// Here the vector is added to localPosition as it is; Unity's Translate defaults to self
		/// space and moves along the object's own rotated axes.
		/// </summary>
		public void Translate(Vector3 translation) { localPosition += translation; }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public IEnumerator GetEnumerator() { return Children.ToArray().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }

		public enum Axis { Horizontal, Vertical }

		public Vector2 anchoredPosition
		{
			// anchoredPosition is just localPosition here, with anchors and pivot ignored, unlike
			// Unity.
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// offsetMin and offsetMax are stored on their own here, while in Unity they follow
		/// sizeDelta and anchoredPosition and changing one changes the others.
		/// </summary>
		public Vector2 offsetMin { get; set; }

		public Vector2 offsetMax { get; set; }

		/// <summary>
		/// The size comes from sizeDelta alone, which matches Unity only when anchorMin equals
		/// anchorMax.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}

	}
}
