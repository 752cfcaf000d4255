/*
 * The overloads all funnel into the last one, which builds one brush per configured sprite of the
 * type's prefab, appends an optional extra brush and registers the new group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	public static class BrushGroupListExtensions
	{
		public static BrushGroup AddSimpleBrushGroup(this List<BrushGroup> brushGroups, Layer entityLayer, string type, string definition, params FilterRule[] filters)
		{
			return AddSimpleBrushGroup(brushGroups, entityLayer, type, definition, false, filters); // default spawnable false for Field Entities
		}

		public static BrushGroup AddSimpleBrushGroup(this List<BrushGroup> brushGroups, Layer entityLayer, string type, string definition, ABrush additionalBrush, params FilterRule[] filters)
		{
			return AddSimpleBrushGroup(brushGroups, entityLayer, type, definition, false, additionalBrush, filters); // default spawnable false for Field Entities
		}

		public static BrushGroup AddSimpleBrushGroup(this List<BrushGroup> brushGroups, Layer entityLayer, string type, string definition, bool hasHitPoints, bool spawnable = false)
		{
			// The cast selects the overload that takes an extra brush; filters then receive an
			// empty params array.
			return AddSimpleBrushGroup(brushGroups, entityLayer, type, definition, spawnable, (ABrush)null); // with hit points the sprite-indexed brushes paint configurations 1..n-1 as hit points
		}

		public static BrushGroup AddSimpleBrushGroup(this List<BrushGroup> brushGroups, Layer entityLayer, string type, string definition, bool spawnable, params FilterRule[] filters)
		{
			return AddSimpleBrushGroup(brushGroups, entityLayer, type, definition, spawnable, null, filters);
		}

		public static BrushGroup AddSimpleBrushGroup(this List<BrushGroup> brushGroups, Layer entityLayer, string type, string definition, bool spawnable, ABrush additionalBrush, params FilterRule[] filters)
		{
			List<ABrush> brushes = new List<ABrush>();
			EntityView entityViewPrefab = AssetLoader.Load<EntityView>("Entities/" + type, ".prefab", true);
			Sprite firstSprite = null;
			var spriteView = entityViewPrefab.GetComponent<SpriteView>();
			// A SpriteView with several sprites yields one brush per index from 1, so four sprites
			// give configurations "1", "2" and "3"; index 0 serves only as the group icon, falling
			// back to sprite 1.
			if (spriteView != null && spriteView.sprites.Length > 1)
			{
				for (int i = 1; i < spriteView.sprites.Length; i++)
				{
					Sprite sprite = spriteView.sprites[i];
					brushes.Add(new SimpleBrush(entityLayer, type, definition, i.ToString(), sprite, spawnable, filters)); // config 1..n
				}
				firstSprite = spriteView.sprites[0] ?? spriteView.sprites[1];
			}
			else
			{
				// Otherwise a single brush with an empty configuration uses the renderer's sprite;
				// with neither component no brush is made and the group sprite stays null.
				var spriteRenderer = entityViewPrefab.GetComponent<SpriteRenderer>();
				if (spriteRenderer != null)
				{
					brushes.Add(new SimpleBrush(entityLayer, type, definition, string.Empty, spriteRenderer.sprite, spawnable, filters)); // no configs at all
					firstSprite = spriteRenderer.sprite;
				}
			}
			if (additionalBrush != null)
			{
				brushes.Add(additionalBrush);
			}
			// The BrushGroup constructor may still append its clear brush after the extra brush.
			var result = new BrushGroup(type, firstSprite, brushes);
			brushGroups.Add(result);
			return result;
		}
	}
}
