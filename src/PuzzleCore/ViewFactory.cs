/*
 * Creates and refreshes entity views and the board's backgrounds. Create takes the entity's prefab
 * as the view path, or its type when there is no prefab. "Gem" comes from a pool; anything else
 * loads from Entities/ and is placed at the entity's position under the board, then linked to the
 * entity and announced. Each call, whether a view was built or not, snaps the view to the entity's
 * position and refreshes its sprite.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame;

namespace PuzzleCore
{
	public class ViewFactory : Model
	{
		[Inject] protected BoardView boardView;
		[Inject] protected Events events;

		private DynamicAssetPool gemPool;
		protected AssetProxy<EntityView> gemPrefab = PrefabLoader.LoadLater<EntityView>("Gem");

		public ViewFactory ()
		{
			defaultBoardBackgroundPath = "FX/BoardBackground";
			gemPool = new DynamicAssetPool (boardView, 0);
		}

		#region Properties

		public string defaultBoardBackgroundPath {
			get;
			set;
		}

		#endregion

		public void Clear ()
		{
			boardView.Clear ();
		}
			
		virtual public void Create (Entity e)
		{
			if (e.view == null) {
				// Handle empty prefabs like gem
				string path = e.prefab ?? e.type;
				if (path != null) {
					if (path == "Gem")
					{
						e.view = gemPool.CreateAssetFromPool(gemPrefab);
						e.view.SetPool(gemPool);
					}
					else
					{
						var prefab = AssetLoader.Load<EntityView> ("Entities/" + path, ".prefab");
						e.view = Obj.Create (prefab, boardView, e.position);
					}
					e.view.entity = e;
					events.EntityViewCreated (e);
				}
			}
			UpdateView (e);
		}

		void UpdateView (Entity e)
		{
			// Reached when an entity has neither a view nor a prefab or type to build one from.
			if (e.view == null) {
				Debug.LogError ("UpdateView called with null view on " + e.type);
				return;
			}
			e.view.UpdateView ();
			e.view.UpdateSprite ();
		}

		/// <summary>
		/// Order matters: old backgrounds are removed, new ones are set, then the board is fitted
		/// to its container.
		/// </summary>
		public virtual void CreateBoardView (IntVector2 size, Grid grid)
		{
			boardView.DestroyBackgrounds ();

			UpdateBoardBackgrounds (size, grid);

			boardView.ScaleAndCenterBoard ();
		}

		protected void UpdateBoardBackgrounds (IntVector2 size, Grid grid)
		{
			events.UpdateBoardBackgrounds (size, grid);
			// Raises the event first, then walks every cell from the top-right corner down to
			// (0,0).
			for (int y = size.y - 1; y >= 0; --y) {
				for (int x = size.x - 1; x >= 0; --x) {
					IntVector2 gridPos = new IntVector2 (x, y);
					UpdateBoardBackgroundAtPos (gridPos, grid.GetFieldIfValid (gridPos));
				}
			}
		}

		public void UpdateBoardBackgroundAtPos (IntVector2 gridPos, Entity field)
		{
		}

		public void UpdateSpriteLayerVisibility (int showLayer)
		{
			boardView.UpdateSpriteLayerVisibility (showLayer);
		}

		public void UpdateSpriteLayerVisibilityToOriginalValues () {
			boardView.UpdateSortingLayerVisibilityToOriginalValues ();
		}
	}
}
