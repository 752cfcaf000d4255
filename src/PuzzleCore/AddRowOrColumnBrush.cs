/*
 * Brush that adds one row or column: when its single component reports a paint, the grid grows by
 * one in the chosen dimension and the board view is rebuilt right away.
 */
using UnityEngine;

namespace PuzzleCore
{
	public class AddRowOrColumnBrush : ABrush
	{
		public enum Dimension
		{
			Row,
			Column,
		}

		private Dimension dimension;

		public AddRowOrColumnBrush(Dimension dimension, Sprite sprite) : base(string.Format("Add {0} Brush", dimension), sprite)
		{
			this.dimension = dimension;

			brushComponents.Add(new AddRowOrColumnBrushComponent(dimension));
		}

		public override bool Paint(IntVector2 gridPosition)
		{
			if (base.Paint(gridPosition))
			{
				var increment = dimension == Dimension.Row ? IntVector2.up : IntVector2.right;
				grid.Initialize(grid.size + increment);
				viewFactory.CreateBoardView(grid.size, grid);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Left empty because Paint has already resized the grid and rebuilt the view.
		/// </summary>
		public override void UpdateGridAndView(System.Collections.Generic.List<IntVector2> lastPaintedPositions, bool deleteEmptyRowsAndColumns)
		{
		}
	}
}
