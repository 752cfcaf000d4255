/*
 * Owns the board's world-space layout. It scales and centers itself inside a UI container,
 * converts screen points to grid positions, and keeps a grid-indexed array of background objects
 * that grows on demand. It also dims entity sprites by sorting layer. Each sprite's alpha is
 * recorded the first time it is touched, keyed by instance ID, so the dimming can be undone; Clear
 * drops that record along with the entity children. Entities sit at integer local coordinates and
 * each reaches half a unit to every side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	public class BoardView : View	
	{
		[Inject] protected Round round;
		[Inject] protected Grid grid;

		public Camera boardCamera;
		public GameObject entitiesContainer;
		public RectTransform boardContainer;

		[SerializeField] public float requiredBoardWidth = 17.7f;
		[SerializeField] public float horizontalUIOffset = 1.7f;

		private GameObject _backgroundsContainer;
		private GameObject[,] boardBackgrounds;
		/// <summary>
		/// Alpha each sprite had when first seen, keyed by SpriteRenderer instance ID; filled
		/// lazily by GetOriginalSpriteAlphaValue and emptied by Clear.
		/// </summary>
		private Dictionary<int, float> originalSpriteAlphaValues = new Dictionary<int, float>();

		/// <summary>
		/// Built under this transform on first access; DestroyBackgrounds nulls the field, so the
		/// next access builds a fresh container.
		/// </summary>
		public GameObject backgroundsContainer {
			get {
				if (_backgroundsContainer == null) {
					_backgroundsContainer = new GameObject ("backgrounds");
					_backgroundsContainer.transform.SetParent (transform, false);
				}
				return _backgroundsContainer;
			}
		}

		/// <summary>
		/// Lets a BoardView be passed where a GameObject is expected, so code that creates objects
		/// against it gets entitiesContainer rather than the board's own object.
		/// </summary>
		public static implicit operator GameObject (BoardView boardView)
		{
			return boardView.entitiesContainer;
		}

		public void Clear ()
		{
			originalSpriteAlphaValues.Clear();
			Obj.DeleteChildren (entitiesContainer);
		}

		/// <summary>
		/// Reading backgroundsContainer here builds an empty container if none exists, and that
		/// container is then destroyed at once.
		/// </summary>
		public void DestroyBackgrounds ()
		{
			Obj.Destroy (backgroundsContainer);
			_backgroundsContainer = null;
			boardBackgrounds = null;
		}

		public GameObject GetBackgroundAtPos (IntVector2 pos)
		{
			// Null when nothing was ever stored or when IsSmaller reports pos outside the array.
			return boardBackgrounds == null || boardBackgrounds.IsSmaller(pos) ? null : boardBackgrounds [pos.x, pos.y];
		}

		public void UpdateBackgroundAtPos (IntVector2 pos, GameObject background)
		{
			// Grows the array to at least pos.x+1 by pos.y+1 so pos becomes a valid index; for
			// example, a first store at (3,5) makes a 4x6 array.
			if (boardBackgrounds == null) {
				boardBackgrounds = new GameObject[pos.x + 1, pos.y + 1];
			} else if (boardBackgrounds.IsSmaller (pos)) {
				boardBackgrounds = boardBackgrounds.CreateResizedArrayAndCopyElements (pos.x + 1, pos.y + 1);
			}

			// A different object already in this cell is destroyed; storing the same object again
			// keeps it alive.
			if (boardBackgrounds [pos.x, pos.y] != null && boardBackgrounds [pos.x, pos.y] != background) {
				Destroy (boardBackgrounds [pos.x, pos.y]);
			}

			boardBackgrounds [pos.x, pos.y] = background;

			if (background != null) {
				SpriteView sv = background.GetComponent<SpriteView> ();
				if (sv != null) {
					// Checkerboard pattern: (x+y)%2 gives sprite 0 at (0,0) and (1,1), and sprite
					// 1 at (1,0) and (0,1).
					sv.SetSprite ((pos.x + pos.y) % 2);
				}
			}
		}

		/// <summary>
		/// Fits the grid into boardContainer's world rectangle and centers it there. The position
		/// is the container center minus half the span between the outermost cell centers (size.x-1
		/// columns, size.y-2 rows), times scale. Example: a 10x9 container with a 10x10 grid gives
		/// scale min(1, 1) = 1, and lower-left + (5, 4.5) - (4.5, 4) puts cell (0,0) at (0.5, 0.5)
		/// from the corner.
		/// </summary>
		public void ScaleAndCenterBoard ()
		{
			Vector3[] array = new Vector3[4];
			boardContainer.GetWorldCorners (array);
			Vector3 lowerLeftCorner  = array [0];
			Vector3 upperRightCorner = array [2];
			Vector3 size = upperRightCorner - lowerLeftCorner;

			float scale = 1f;

			// The height is fit to size.y minus 1, so one row of the grid is left outside this
			// fit. For example, a container 9 units high with a grid 10 rows tall gives a scale of
			// at most 1.
			scale = Mathf.Min (size.x / grid.size.x, size.y / (grid.size.y - 1));

			transform.localScale = Vector3.one * scale;
			Vector3 positionOfLowerLeftGridField = lowerLeftCorner + size / 2 - new Vector3 (grid.size.x - 1, grid.size.y - 2, 0) / 2 * scale;
			transform.localPosition = positionOfLowerLeftGridField;
		}

		/// <summary>
		/// Board height in rows, one less than the grid's; virtual so subclasses can change it.
		/// </summary>
		protected virtual float RequiredHeight {
			get { return grid.size.y - 1; }
		}

		/// <summary>
		/// Restores every entity sprite, inactive ones included, to its recorded alpha. A sprite
		/// that was never dimmed is recorded now at its current alpha, so it does not change.
		/// </summary>
		public void UpdateSortingLayerVisibilityToOriginalValues() {
			SpriteRenderer[] sprites = entitiesContainer.GetComponentsInChildren<SpriteRenderer>(true);
			foreach (SpriteRenderer sprite in sprites)
			{
				ReplaceColor(sprite, GetOriginalSpriteAlphaValue(sprite));
			}
		}

		/// <summary>
		/// Sprites on showLayer keep their recorded alpha and all others get half of it, so 1.0
		/// becomes 0.5. The base is always the recorded original, so repeated calls never compound
		/// the dimming.
		/// </summary>
		public void UpdateSpriteLayerVisibility (int showLayer)
		{
			SpriteRenderer[] sprites = entitiesContainer.GetComponentsInChildren<SpriteRenderer>(true);
			foreach (SpriteRenderer sprite in sprites) {
				if (sprite.sortingLayerID == showLayer) {
					ReplaceColor (sprite, GetOriginalSpriteAlphaValue(sprite));
				} else {
					ReplaceColor (sprite, GetOriginalSpriteAlphaValue(sprite) * 0.5f);
				}
			}
		}

		/// <summary>
		/// Sizes a UI rect to cover the board on screen. The corners are board-local, so this
		/// transform's scale and position apply; the top edge uses grid.size.y - 2, as
		/// ScaleAndCenterBoard does.
		/// </summary>
		public void ScaleRectTransformToFullBoard (RectTransform rectTransform, Canvas owningCanvas)
		{
			// Our hard border position if -0.5f in any direction. Each entity extends 0.5 units into any direction.
			Vector3 lowerLeftEdge = transform.TransformPoint (-0.5f, -0.5f, 0);
			Vector3 topRightEdge = transform.TransformPoint (grid.size.x - 1 + 0.5f, grid.size.y - 2 + 0.5f, 0);

			// By default the UI uses a different scaling and thus the positions are in a different domain.
			// So first we project them to screen space... 
			Vector3 screenSpaceLowerLeft = boardCamera.WorldToScreenPoint (lowerLeftEdge);
			Vector3 screenSpaceTopRight = boardCamera.WorldToScreenPoint (topRightEdge);

			// ...calculate the size of the screen space rectangle...
			Vector3 size = screenSpaceTopRight - screenSpaceLowerLeft;
			// ...scale it down by the scaleFactor...
			Vector3 scaledDownSize = size / owningCanvas.scaleFactor;

			// ...and assign it to our our RectTransform
			rectTransform.position = screenSpaceLowerLeft;
			rectTransform.sizeDelta = scaledDownSize;
		}

		/// <summary>
		/// Undoes the board transform and rounds to the nearest cell, so a point within half a unit
		/// of a cell center maps to that cell: local (2.4, 3.6) gives (2, 4). Exact halves round to
		/// even. Points off the board still return coordinates, which can be negative or past the
		/// grid.
		/// </summary>
		public IntVector2 GridPositionForScreenPoint (Vector2 screenPos)
		{
			Vector3 worldPos = boardCamera.ScreenToWorldPoint (screenPos);
			var position = transform.InverseTransformPoint (worldPos);
			return new IntVector2 (Mathf.RoundToInt (position.x), Mathf.RoundToInt (position.y));
		}

		private void ReplaceColor(SpriteRenderer spriteRenderer, float alpha)
		{
			Color newColor = spriteRenderer.color;
			newColor.a = alpha;
			spriteRenderer.color = newColor;
		}

		/// <summary>
		/// The first alpha seen for an instance ID stays its original until Clear empties the
		/// record.
		/// </summary>
		private float GetOriginalSpriteAlphaValue(SpriteRenderer spriteRenderer)
		{
			int instanceID = spriteRenderer.GetInstanceID();
			if (!originalSpriteAlphaValues.ContainsKey(instanceID))
			{
				originalSpriteAlphaValues[instanceID] = spriteRenderer.color.a;
			}
			return originalSpriteAlphaValues[instanceID];
		}
	}
}
