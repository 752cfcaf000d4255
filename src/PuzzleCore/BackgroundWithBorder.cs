/*
 * Builds the board's border tiles from the grid. It marks open cells in a mask, then visits every
 * closed cell inside the board and in a one-cell ring around it. For each, it picks a corner or
 * edge variant from which neighbours are open and spawns one BoardBackgroundView per chosen cell.
 */
using UnityEngine;

namespace PuzzleCore {
	class BackgroundWithBorder : Feature {
		/// <summary>
		/// Registered at field initialization, so it is part of the proxies loaded in bulk.
		/// </summary>
		readonly AssetProxy<BoardBackgroundView> boardCornerPrefab =
			AssetLoader.LoadLater<BoardBackgroundView>("Backgrounds/BoardBackground", ignoreAssetNotFound: false);

		[Inject]
		protected BoardView boardView;

		public void OnUpdateBoardBackgrounds(IntVector2 size, Grid grid) {
			// Padded by two on each side. Scanned cells run from -1 to size, which is mask indices
			// 1 to size+2, so every neighbour read from 0 to size+3 stays inside the array.
			var boardMask = new bool[size.x + 4, size.y + 4];

			for (int y = 0; y < size.y; y++)
			for (int x = 0; x < size.x; x++) {
				var coord = new IntVector2(x + 2, y + 2);
				var entity = grid.GetField(x, y);
				// A cell is open when it is empty, or when its entity neither blocks nor spawns.
				boardMask[coord.x, coord.y] = entity == null || (!entity.blocking && entity.spawning == null);
			}

			//We are done and should now display the mask outlines
			for (int i = -1; i < size.y + 1; i++)
			for (int j = -1; j < size.x + 1; j++) {
				var localCoord = new IntVector2(j + 2, i + 2);
				if (boardMask[localCoord.x, localCoord.y])
					continue;

				// 0-7 UV, 8-11 JIGSAW
				var UVtype = -1;

				// Jigsaw
				if (boardMask[localCoord.x - 1, localCoord.y] && boardMask[localCoord.x, localCoord.y + 1]) {
					UVtype = 8;
				} else if (boardMask[localCoord.x + 1, localCoord.y] && boardMask[localCoord.x, localCoord.y + 1]) {
					UVtype = 9;
				} else if (boardMask[localCoord.x + 1, localCoord.y] && boardMask[localCoord.x, localCoord.y - 1]) {
					UVtype = 10;
				} else if (boardMask[localCoord.x - 1, localCoord.y] && boardMask[localCoord.x, localCoord.y - 1]) {
					UVtype = 11;
				}

				// UV
				if (UVtype == -1) {
					// Otherwise, one open orthogonal neighbour gives an odd variant (1 below, 3
					// left, 5 above, 7 right). Failing that, one open diagonal gives an even
					// variant.
					if (boardMask[localCoord.x, localCoord.y - 1]) {
						UVtype = 1;
					} else if (boardMask[localCoord.x - 1, localCoord.y]) {
						UVtype = 3;
					} else if (boardMask[localCoord.x, localCoord.y + 1]) {
						UVtype = 5;
					} else if (boardMask[localCoord.x + 1, localCoord.y]) {
						UVtype = 7;
					} else if (boardMask[localCoord.x + 1, localCoord.y - 1]) {
						// Forward
						UVtype = 0;
					} else if (boardMask[localCoord.x - 1, localCoord.y - 1]) {
						// Back
						UVtype = 2;
					} else if (boardMask[localCoord.x - 1, localCoord.y + 1]) {
						// Forward
						UVtype = 4;
					} else if (boardMask[localCoord.x + 1, localCoord.y + 1]) {
						// Back
						UVtype = 6;
					}
				}

				// Closed cells with no open neighbour at all get no tile.
				if (UVtype != -1) {
					var go =
						Obj.Create<BoardBackgroundView>(
							boardCornerPrefab.asset,
							boardView.backgroundsContainer,
							new Vector3(j, i)
						);
					go.SetCorner(UVtype);
				}
			}
		}
	}
}
