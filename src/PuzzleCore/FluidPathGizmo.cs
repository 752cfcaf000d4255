/*
 * Draws a path as gizmo lines in the scene view. The path's points are in the board view's local
 * space and are transformed into world space; a path with fewer than two points draws nothing.
 */
using UnityEngine;

namespace PuzzleCore
{
	public class FluidPathGizmo : View
	{
		private const float CELL_SIZE = 0.5f;
		[Inject] private BoardView boardView;
		private FluidPath path;
			
		public void ShowPath(FluidPath path, Color color)
		{
			this.path = path;

			path.Color = color;
		}

		protected void OnDrawGizmos()
		{
			Gizmos.color = path.Color;
			for (int p = 0; p < path.points.Count-1; p++)
			{
				Vector3 from = boardView.transform.TransformPoint(path.points[p]);
				Vector3 to = boardView.transform.TransformPoint(path.points[p+1]);
				Gizmos.DrawLine(from, to);
			}
		}
	}
}
