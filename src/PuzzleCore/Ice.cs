/*
 * Handles covers whose definition is "i", which block hits and trickle, and locks the item beneath
 * them. Locking saves the item's double-tap, interaction, spawn and reshuffle flags into the ice's
 * lockedComponents, switches them off, and syncs the item's movement to the ice. Ice with an item
 * already present is locked when the cover is initialized. Any ice still unlocked is locked in
 * OnLevelInitialized, where a null lockedComponents marks ice not yet processed. When the ice is
 * destroyed, the saved flags are copied back onto whatever item is then at its position, and the
 * movement sync is cleared. The editor brush allows ice only on background or heat fields and
 * forbids it over the listed blocker items.
 */
using System.Collections.Generic;

namespace PuzzleCore
{
	public class Ice : Feature
	{
		[Inject]
		private Pool pool;
		[Inject]
		private Grid grid;

		[Inject]
		private LevelEditorViewConfig levelEditorViewConfig;

		public void OnInitCover(Entity e)
		{
			if (e.definition == "i")
			{
				e.type = "Ice";
				e.hitBlocking = true;
				e.trickling = true;

				// Only ice with an item behind it will be initialized right away.
				if (grid.GetItemIfValid(e.gridPosition) != null)
				{
					InitIce(e);
				}				
			}
		}

		public void OnLevelInitialized()
		{
			foreach (var i in pool)
			{
				if (i.type == "Ice" && i.lockedComponents == null && grid.GetItemIfValid(i.gridPosition) != null)
				{
					InitIce(i);
				}
			}
		}
		
		private void InitIce(Entity e)
		{
			var entity = grid.GetItem(e.gridPosition);
			
			// The snapshot has to be taken before the flags are switched off, since destruction
			// restores exactly these values.
			e.lockedComponents = new Entity();
			CopyComponents(entity, e.lockedComponents);
			
			entity.triggerByDoubleTapping = false;
			entity.interactable = false;
			entity.possibleSpawnPosition = false;
			entity.canBeReshuffled = false;
			entity.move.syncedEntity = e;
		}
		
		public void OnEntityDestroyed(Entity e)
		{
			if (e.type == "Ice")
			{
				var entity = grid.GetItem(e.gridPosition);

				if (entity != null)
				{
					var lockedComponents = e.lockedComponents;
					// If no item is at the position, nothing is restored.
					CopyComponents(lockedComponents, entity);
					
					entity.move.syncedEntity = null;
				}
			}
		}
		
		private static void CopyComponents(Entity source, Entity target)
		{
			target.triggerByDoubleTapping = source.triggerByDoubleTapping;
			target.interactable = source.canInteract;
			target.possibleSpawnPosition = source.possibleSpawnPosition;
			target.canBeReshuffled = source.canBeReshuffled;
		}

		public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			var brushes = new List<ABrush>();
			
			var brush = new SimpleBrush(
				Layer.Cover,
				"Ice",
				"i",
				string.Empty,
				levelEditorViewConfig.iceSprite,
				new[]
				{
					FilterRule.Create(Layer.Item, null, FilterRule.Type.NotAllowed, "Dirt", "StaticBlocker", "StrongTricklingBlocker","StrongStaticBlocker"),
					FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField", "HeatField"),
				});

			brushes.Add(brush);

			var brushGroup = new BrushGroup(GetType().Name + " BrushGroup", levelEditorViewConfig.iceSprite, brushes);
			brushGroups.Add(brushGroup);
		}
	} 
}
