// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text, VertexHelper): plain holders of the values the code sets; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Material _material;

		public virtual Color color { get; set; } = Color.white;

		public virtual Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public virtual void SetMaterialDirty() { }

		public virtual void SetVerticesDirty() { }

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }

		/// <summary>
		/// Stored as given here; Unity's Image clamps fillAmount to 0..1, so 1.5 reads back as 1
		/// there.
		/// </summary>
		public float fillAmount { get; set; } = 1f;

		public bool preserveAspect { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class VertexHelper
	{
		public void Clear() { }
	}
}
