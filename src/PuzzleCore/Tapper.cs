/*
 * Handles each touch that starts on an idle interactive item by gathering the orthogonally
 * connected group of the same colour. If the group holds three or more items, it hits each of them
 * along with its neighbours and plays a tap sound. tapCount picks the sound, advances with every
 * blast and restarts at zero each level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {

internal class Tapper : Feature, IDisposable {
	[Inject]
	Grid grid;

	[Inject]
	Round round;

	[Inject]
	BoardView boardView;

	[Inject]
	Events events;

	[Inject]
	ExecuteMoveController executeMove;

	[Inject]
	ArrivingSystem arrivingSystem;

	[Inject]
	HitEntity hitEntity;

	[Inject]
	Sounds sounds;

    /// <summary>
    /// Reused for every tap and cleared before each collection.
    /// </summary>
    HashSet<Entity> _group = new HashSet<Entity>();

	int tapCount;

	public void Dispose() {		
		_group.Clear();
	}

    public void OnLevelInitialized() {
        tapCount = 0;
    }

	public void OnProcessInput() {
		if(!round.playing || round.isPaused) return;

		foreach (var touch in TouchInput.touches) {
			var pos = boardView.boardCamera.ScreenToWorldPoint(touch.position);
			var local = boardView.transform.InverseTransformPoint(pos);

			if (touch.phase == TouchPhase.Began)
			{
				var entity = grid.GetItem(local);

				if (entity != null && entity.canInteract && !entity.move.active)
				{
					_group.Clear();
					CollectItemsOfColor(entity.gridPosition, entity.color, _group);
					if (_group.Count >= 3)
					{
						foreach (var item in _group)
						{
							hitEntity.HitPositionAndNeighbors(item, 1);
						}

						sounds.PlayTapSound(tapCount++);
					}
				}
			}
		}
	}

		/// <summary>
		/// Depth-first flood fill. An item is added when its colour matches and it is not yet in
		/// the set, then its in-grid neighbours to the west, east, south and north are visited. The
		/// set stops revisits from recursing again, and recursion depth can reach the size of the
		/// group.
		/// </summary>
		public void CollectItemsOfColor(IntVector2 pos, EntityColor color, HashSet<Entity> items)
		{
				var e = grid.GetItem(pos);

				if (e != null && e.color == color && !items.Contains(e))
				{
						items.Add(e);

						if (pos.x > 0)
								CollectItemsOfColor(pos + new IntVector2(-1, 0), color, items); //west

						if (pos.x < grid.size.x - 1)
								CollectItemsOfColor(pos + new IntVector2(1, 0), color, items);  //east

						if (pos.y > 0)
								CollectItemsOfColor(pos + new IntVector2(0, -1), color, items);  //south

						if (pos.y < grid.size.y - 1)
								CollectItemsOfColor(pos + new IntVector2(0, 1), color, items); //north
				}
		}
	}
}
