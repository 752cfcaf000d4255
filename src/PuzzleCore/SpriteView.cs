/*
 * Picks a sprite by index from a serialized array. GetSprite clamps the index, so 7 with 5 sprites
 * gives the last one. SetSprite instead logs an error for an empty array or an index past the end;
 * negative indices are clamped to 0.
 */
using UnityEngine;

namespace PuzzleCore
{
	[RequireComponent (typeof(SpriteRenderer))]
	public class SpriteView : BaseSpriteView
	{
		public Sprite[] sprites;

		private Transform cachedTransform;

		protected override void Awake ()
		{
			base.Awake ();
			cachedTransform = transform;
		}

		public Sprite GetSprite (int index)
		{
			index = Mathf.Clamp (index, 0, sprites.Length - 1);
			if (sprites.Length > 0) {
				return sprites [index];
			}
			return null;
		}

		virtual public void SetSprite (int index)
		{
			if (sprites.Length > 0 && index < sprites.Length) {
				var sprite = GetSprite (index);
				SpriteRenderer.sprite = sprite;
			} else {
				Debug.LogError ("Missing sprite index reference!");
			}
		}

		public override void SetSprite (Entity e)
		{
			SetSprite (e.spriteIndex);
		}

	}
}
