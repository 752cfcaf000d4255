/*
 * Removes entities flagged willBeDestroyedThisFrame. For each one it fires a pending destroy
 * trigger once, drops the entity from the pool and the grid, raises EntityDestroyed, and gives a
 * fresh view to a replacement that lacks one. didOrWillRemoveEntities turns true if any entity has
 * willBeDestroyed set, including entities due for later removal.
 */
using UnityEngine;

namespace PuzzleCore {
	public class RemoveEntitySystem : Controller {
		[Inject]
		private Pool pool;

		[Inject]
		private Events events;

		[Inject]
		private Grid grid;

		[Inject]
		private ViewFactory viewFactory;
		
		public bool didOrWillRemoveEntities;

		public void ReplaceEntityImmediately(Entity oldEntity, Entity newEntity) {
			if (oldEntity != null) {
				pool.DestroyEntity(oldEntity);
				if (oldEntity.view) {
					oldEntity.view.DestroyView();
				}
				grid.SetEntity(newEntity.layer, newEntity.move.target, newEntity);
			}
		}

		public void RemoveDestroyedEntities() {
			didOrWillRemoveEntities = false;

			foreach (var e in pool) {
				didOrWillRemoveEntities |= e.willBeDestroyed;

				if (e.willBeDestroyedThisFrame) {
					if (e.triggerByDestroying && !e.triggered) {
						e.triggered = true;
						events.Trigger(e, TriggerType.Destroyed);
					}

					pool.DestroyEntity(e);
					grid.SetEntity(e.layer, e.move.target, null);
					events.EntityDestroyed(e);

					if (e.replaceBy != null && e.replaceBy.view == null) {
						pool.Add(e.replaceBy);
						viewFactory.Create(e.replaceBy);
					}
				}
			}

			// Rebuilds the grid from the pool so that replacements added above get their cells.
			grid.Update();
		}
	}
}
