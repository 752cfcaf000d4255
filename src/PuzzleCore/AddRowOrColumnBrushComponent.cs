using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// This Brush when painted, moves all Entities in a certain direction outwards for 1 Tile.
	/// This is useful for creating takeover elements and to fix a board, when the element doesn't fit.
	/// </summary>
	public class AddRowOrColumnBrushComponent : ABrushComponent
	{
		private AddRowOrColumnBrush.Dimension dimension;

		public AddRowOrColumnBrushComponent(AddRowOrColumnBrush.Dimension dimension) : base(Layer.Field)
		{
			this.dimension = dimension;
		}

		public override bool Paint(IntVector2 gridPosition)
		{
			bool result = false;
			// Every entity whose target lies on or beyond the painted column or row moves one tile
			// outward; entities before it stay put. Returns false when nothing moved, e.g. on an
			// empty pool.
			foreach (var e in pool.entities)
			{
				if (dimension == AddRowOrColumnBrush.Dimension.Column && e.move.target.x >= gridPosition.x)
				{
					// Uses move.target rather than gridPosition, so pieces already moving shift
					// from where they are heading.
					ABrush.UpdateEntityPosition(e, new IntVector2(e.move.target.x + 1, e.move.target.y));
					result = true;
				}
				if (dimension == AddRowOrColumnBrush.Dimension.Row && e.move.target.y >= gridPosition.y)
				{
					ABrush.UpdateEntityPosition(e, new IntVector2(e.move.target.x, e.move.target.y + 1));
					result = true;
				}
			}
			return result;
		}
	}
}
