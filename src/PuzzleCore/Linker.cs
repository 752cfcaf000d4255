/*
 * Lets the player draw a chain through same-coloured items by touch and blasts the chain when the
 * finger lifts. A touch that begins on a matchable item starts the chain. Moves that come close to
 * an item's centre add that item when it shares the last item's colour and touches it, diagonals
 * included, or remove the last item when the finger returns to the one before it. On release, a
 * chain of three or more items hits every member and its neighbours. The chain list and the
 * indicator view persist across frames and are shared by these phases.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PuzzleCore;

namespace PuzzleCore {
    internal class Linker : Feature,IDisposable {
	[Inject]
	Round round;

	[Inject]
	BoardView boardView;

	[Inject]
	Grid grid;

	[Inject]
	HitEntity hitEntity;
	
	[Inject]
	Sounds sounds;

	[Inject]
	ArrivingSystem arrivingSystem;

	List<Entity> chain = new List<Entity>();

	const float activeRadius = 0.35f; // is the radius around the center of an item, that is considered during linking

	/// <summary>
	/// Creates the view that draws the chain. OnProcessInput also calls it lazily after Dispose has
	/// cleared the view.
	/// </summary>
	void Init() {
		indicatorView = Obj.Create<IndicatorView>(boardView);
	}

	IndicatorView indicatorView;

	public void Dispose() {		
		indicatorView = null;
		chain.Clear();
	}

	public void OnLevelInitialized() {
		Init();	
	}

	bool isPaused;
	
	public void OnProcessInput() {
		if(!round.playing || round.isPaused) return;

		if(indicatorView == null) {
			Init();
		}

		foreach (var touch in TouchInput.touches) {
			var pos = boardView.boardCamera.ScreenToWorldPoint(touch.position);
			var local = boardView.transform.InverseTransformPoint(pos);
			// Rounding the board-local point picks the cell with the nearest centre, which is the
			// centre the active radius is measured from.
			var roundedTouchPos = local.RoundToIntVector2();
			var entityRoundedTouchPos = grid.GetItemIfValid(roundedTouchPos);
			
			if (touch.phase == TouchPhase.Began)
			{
				if (entityRoundedTouchPos != null && entityRoundedTouchPos.canMatch) // chain was started
				{
					// Connect sound 0 marks the first link.
					sounds.PlayConnectSound(0);
					chain.Add(entityRoundedTouchPos);
				}
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				// Only counts when the finger is within 0.35 of the cell centre, so crossing near
				// a corner between cells does not pick up a neighbour.
				if ((Vector2.Distance(roundedTouchPos, local) < activeRadius))
				{
					if (chain.Count > 0 && entityRoundedTouchPos != null && entityRoundedTouchPos.canMatch && !chain.Contains(entityRoundedTouchPos))
					{ // chain was continued
						var last = chain[chain.Count - 1];
						var p = chain[chain.Count - 1].gridPosition;
						// The neighbour test allows any of the eight surrounding cells: from (4,4)
						// the chain can reach (5,5) but not (6,4).
						if (entityRoundedTouchPos.color == last.color &&
							(roundedTouchPos.x >= (p.x - 1) && roundedTouchPos.x <= (p.x + 1)) &&
							(roundedTouchPos.y >= (p.y - 1) && roundedTouchPos.y <= (p.y + 1))
						)
						{
							// Played before the add, so the sound index equals the old length: the
							// third item plays connect sound 2.
							sounds.PlayConnectSound(chain.Count);
							chain.Add(entityRoundedTouchPos);
							indicatorView.UpdateIndicators(chain);
						}
					}
					else if (chain.Count >= 2 && chain[chain.Count - 2] == entityRoundedTouchPos)
					{ // chain goes back to prevision state
						chain.RemoveAt(chain.Count - 1);
						// After removal the index is one below the new length. At least two items
						// were present, so it never goes below 0.
						sounds.PlayConnectSound(chain.Count-1);
						indicatorView.UpdateIndicators(chain);
					}
				}
			}
			else if (touch.phase == TouchPhase.Ended)
			{ // chain is complete

				if (chain.Count >= 3) // has to be at least 3 elements to do a blast
				{
					foreach (var item in chain)
					{
						hitEntity.HitPositionAndNeighbors(item, 1);
					}

					sounds.splash.Random().Play();
				}

				chain.Clear();
				indicatorView.UpdateIndicators(chain);
			}
		}
	}
}
}
