// Stand-in for UnityEngine.UI's scrolling and layout components (ScrollRect, layout groups, LayoutElement, CanvasScaler, LayoutRebuilder): plain holders of their values; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }

		public RectTransform viewport { get; set; }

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
		public static void MarkLayoutForRebuild(RectTransform rect) { }

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
