/*
 * A Box variant for covers whose definition is "p". It tags them as TransparentBox and reuses the
 * base Box's Init, LevelInitialized and EntityDestroyed logic, calling them only for entities of
 * its own type. Its editor brush forbids the listed blocker items and allows only background or
 * heat fields.
 */
using System.Collections.Generic;

namespace PuzzleCore
{
	public class TransparentBox : Box
	{
		public override void OnInitCover(Entity e)
		{
			if (e.definition == "p")
			{
				e.type = "TransparentBox";
				Init(e);
			}
		}

		public override void OnLevelInitialized()
		{
			// Filtering by type keeps the shared Box logic from touching other box variants in the
			// pool.
			foreach (var box in pool)
			{
				if (box.type == "TransparentBox")
				{
					LevelInitialized(box);
				}
			}
		}

		public override void OnEntityDestroyed(Entity entity)
		{
			if (entity.type == "TransparentBox")
			{
				EntityDestroyed(entity);
			}
		}
		
		public override void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			brushGroups.AddSimpleBrushGroup(Layer.Cover, "TransparentBox", "p",
				FilterRule.Create(Layer.Item, null, FilterRule.Type.NotAllowed, "Dirt", "StaticBlocker", "StrongTricklingBlocker","StrongStaticBlocker"),
				FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField", "HeatField"),
	            FilterRule.Create(Layer.Item, "o", FilterRule.Type.IsEmpty));
		}
	}
}
