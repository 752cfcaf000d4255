// Stand-in for UnityEngine.UI's scrolling and layout components (ScrollRect, layout groups, LayoutElement, CanvasScaler, LayoutRebuilder): plain holders of their values; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		private RectTransform _content;
		private RectTransform _viewport;

		// A scene's scroll view holds its viewport and content.
		public RectTransform content { get { return _content ?? (_content = Child("Content")); } set { _content = value; } }

		public RectTransform viewport { get { return _viewport ?? (_viewport = Child("Viewport")); } set { _viewport = value; } }

		private RectTransform Child(string childName)
		{
			var child = new GameObject(childName);
			child.transform.SetParent(transform, false);
			return (RectTransform)child.transform;
		}

		public float horizontalNormalizedPosition { get; set; }

		public float verticalNormalizedPosition { get; set; }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
	}

	public class LayoutElement : UIBehaviour
	{
		public virtual float minWidth { get; set; } = -1f;
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

		public float matchWidthOrHeight { get; set; }
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Both rebuild calls do nothing here, so no size or position changes; Unity recomputes the
		/// layout under the given RectTransform, at once for ForceRebuildLayoutImmediate.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform rect) { }

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
