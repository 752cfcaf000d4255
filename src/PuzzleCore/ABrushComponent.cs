using System.Collections.Generic;

namespace PuzzleCore
{
	public abstract class ABrushComponent
	{
		[Inject]
		protected Grid grid;
		[Inject]
		protected Pool pool;
		[Inject]
		protected InitLevel initLevel;
		[Inject]
		protected Events events;
		[Inject]
		protected ViewFactory viewFactory;

		public Layer layer;
		public int layerIdForFadeSortingLayers;
		public bool spawnable;

		public abstract bool Paint(IntVector2 gridPosition);

		protected ABrushComponent(Layer layer, bool spawnable = false)
		{
			Injector.Inject(this);

			this.layer = layer;
			this.layerIdForFadeSortingLayers = (int)layer;
			this.spawnable = spawnable;
		}

		/// <summary>
		/// Removes every entity on this layer at the cell, then creates the replacement; a null
		/// definitionPlusConfiguration only clears.
		/// </summary>
		protected void ReplaceEntity(IntVector2 gridPosition, string definitionPlusConfiguration)
		{
			List<Entity> entitiesAtGridPositionWithSameLayer = pool.entities.FindAll(e => e.gridPosition == gridPosition && e.layer == layer);
			foreach (Entity e in entitiesAtGridPositionWithSameLayer)
			{
				pool.DestroyEntity(e);
				if (e.view != null)
				{
					UnityEngine.Object.Destroy(e.view.gameObject);
				}
			}
			// CreateEntity may return null, so views and events must tolerate a null newEntity.
			Entity newEntity = definitionPlusConfiguration != null ? initLevel.CreateEntity(layer, gridPosition.x, gridPosition.y, definitionPlusConfiguration) : null;
			if (newEntity != null)
			{
				viewFactory.Create(newEntity);
			}
			// Replaced events are raised after the new entity and its view exist, one per removed
			// entity, each paired with the same new entity.
			foreach (Entity oldEntity in entitiesAtGridPositionWithSameLayer)
			{
				events.LevelEditorEntityReplaced(oldEntity, newEntity);
			}
		}

		/// <summary>
		/// Determines whether the Entities at the specified grid position are of the same type and configuration as the brush would place them.
		/// Return value is true, if 
		/// 1) all Entities at the position with the same layer as the BrushComponent match the definition
		/// 2) the number of the matching Entities correspond to the number of Entities at the grid position.
		/// </summary>
		protected bool IsSameEntity(IntVector2 gridPosition, string def)
		{
			// An empty cell counts as matching, since zero entities equal zero matches.
			var entitiesAtGridPosition = GetEntities(gridPosition);
			return entitiesAtGridPosition.Count == entitiesAtGridPosition.FindAll(e => MatchesDefinition(e, def)).Count;
		}

		protected List<Entity> GetEntities(IntVector2 gridPosition)
		{
			return pool.entities.FindAll(e => e.gridPosition == gridPosition && e.layer == layer);
		}

		protected bool MatchesDefinition(Entity e, string defStr)
		{
			string def = InitLevel.GetDefinition(defStr);
			string conf = InitLevel.GetConfiguration(defStr);
			// An entity with no configuration matches configuration "0", so "Stone" matches a
			// "Stone0" brush string.
			return e.definition == def && (e.configuration == conf || (e.configuration == null && conf == "0"));
		}
	}
}
