/*
 * Base brush that passes a paint at one grid position to each attached component and reports
 * whether any of them painted, then resizes the grid around the painted positions. The grid is
 * extended when a pool entity sits outside the current bounds. When shrinking is requested, it
 * also drops a column or row at a painted position whose field, item and cover layers are all
 * null, shifting later entities back by one. The board view is rebuilt only when the size changed.
 * Injector.Inject runs first in the constructor, before name and sprite are assigned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleCore
{
	public abstract class ABrush
	{
		public string name;
		public Sprite sprite;
		public Color color;
		public List<ABrushComponent> brushComponents = new List<ABrushComponent>();
		public GameObject previewObject;

		[Inject]
		protected Grid grid;

		[Inject]
		protected Events events;

		[Inject]
		protected Round round;

		[Inject]
		protected ViewFactory viewFactory;

		[Inject]
		protected Pool pool;

		public ABrush(string name, Sprite sprite)
		{
			Injector.Inject(this);

			this.name = name;
			this.sprite = sprite;
		}

		public void AddBrushComponents(params ABrushComponent[] brushComponents)
		{
			foreach (var brushComponent in brushComponents)
			{
				this.brushComponents.Add(brushComponent);
			}
		}

		/// <summary>
		/// Uses |= instead of || so every component still paints after an earlier one has reported
		/// success.
		/// </summary>
		public virtual bool Paint(IntVector2 gridPosition)
		{
			bool painted = false;
			foreach (var brushComponent in brushComponents)
			{
				painted |= brushComponent.Paint(gridPosition);
			}
			return painted;
		}

		public virtual void UpdateGridAndView(List<IntVector2> lastPaintedPositions, bool deleteEmptyRowsAndColumns)
		{
			// grid.Update runs before any size check. Each painted position may both extend and
			// shrink the grid, and the view is rebuilt only once, after all positions are handled.
			grid.Update();

			var changed = false;
			foreach (var gridPosition in lastPaintedPositions)
			{
				changed |= ExtendGridIfNecessary(gridPosition);
				if (deleteEmptyRowsAndColumns)
				{
					changed |= ShrinkGridIfNecessary(gridPosition);
				}
			}


			if (changed)
			{
				viewFactory.CreateBoardView(grid.size, grid);
			}
		}

		private bool ExtendGridIfNecessary(IntVector2 gridPosition)
		{
			if (!grid.IsValidPosition(gridPosition))
			{
				// Grows only when a pool entity actually occupies the out-of-bounds position. E.g.
				// an entity at (7,2) on a 5x5 level sets width to 8 and leaves height at 5.
				if (pool.entities.Find(e => e.gridPosition == gridPosition) != null)
				{
					round.currentLevel.width = Mathf.Max(round.currentLevel.width, gridPosition.x + 1);
					round.currentLevel.height = Mathf.Max(round.currentLevel.height, gridPosition.y + 1);
					grid.Initialize(round.currentLevel.size);
					return true;
				}
			}
			return false;
		}

		private bool ShrinkGridIfNecessary(IntVector2 gridPosition)
		{
			// A column is removable only if its index lies inside the grid and the field, item and
			// cover layers are all empty in it; rows follow the same rule.
			bool deleteColumn = gridPosition.x >= 0 && gridPosition.x < grid.size.x && grid.fields.SliceColumn(gridPosition.x).All(e => e == null) && grid.items.SliceColumn(gridPosition.x).All(e => e == null) && grid.covers.SliceColumn(gridPosition.x).All(e => e == null);
			bool deleteRow = gridPosition.y >= 0 && gridPosition.y < grid.size.y && grid.fields.SliceRow(gridPosition.y).All(e => e == null) && grid.items.SliceRow(gridPosition.y).All(e => e == null) && grid.covers.SliceRow(gridPosition.y).All(e => e == null);
			var deleteIndex = IntVector2.zero;
			if (deleteColumn)
			{
				deleteIndex.x = 1;
				foreach (Entity entity in pool.entities)
				{
					// Entities beyond the removed column shift back by one, measured from their
					// move target so the target and the position stay in step.
					if (entity.move.target.x > gridPosition.x)
					{
						UpdateEntityPosition(entity, new IntVector2(entity.move.target.x - 1, entity.move.target.y));
					}
				}
			}
			if (deleteRow)
			{
				deleteIndex.y = 1;
				foreach (Entity entity in pool.entities)
				{
					if (entity.move.target.y > gridPosition.y)
					{
						UpdateEntityPosition(entity, new IntVector2(entity.move.target.x, entity.move.target.y - 1));
					}
				}
			}
			// deleteIndex holds a 1 for each removed dimension. E.g. removing both a row and a
			// column of a 6x6 grid reinitializes it as 5x5.
			if (deleteIndex != IntVector2.zero)
			{
				grid.Initialize(grid.size - deleteIndex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the move target and the position together so the entity appears already settled;
		/// the view is refreshed only when one exists.
		/// </summary>
		public static void UpdateEntityPosition(Entity entity, IntVector2 pos)
		{
			entity.move.target = pos;
			entity.position = pos;
			if (entity.view)
			{
				entity.view.UpdateView();
			}
		}
	}
}
