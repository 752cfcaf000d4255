/*
 * Turns touches into swaps and taps on board items, then judges the swaps once the swapped items
 * arrive. A touch that begins on a swappable item is remembered, and dragging it past a threshold
 * swaps it with the neighbour in the main drag direction through ExecuteMoveController.
 * Double-tappable items trigger on a second tap within half a second. When entities arrive,
 * OnProcessArrivingEntities looks for matches or swap triggers, marks both partners of a
 * productive swap as valid, counts moves and sends items from unproductive swaps back.
 * validSwappedEntities is filled during that call and emptied at its end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {

	public class Swapper : Feature, IDisposable {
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
		FindMatches findMatches;

		[Inject]
		Pool pool;
 
		const float doubleTapInterval = 0.5f;

		const float dragThreshold = 0.25f;

		/// <summary>
		/// -1 means no drag is being tracked. It is set to the touch id when a drag may start on a
		/// swappable item.
		/// </summary>
		int touchId = -1;
		Vector3 touchStartPos;
		/// <summary>
		/// Time of the last first tap on a double-tappable item. A later tap within
		/// doubleTapInterval counts as the second tap.
		/// </summary>
		float touchTime;
		int validSwaps;

		public List<Match> matches = new List<Match>();
		List<Entity> validSwappedEntities = new List<Entity>();
		List<Entity> possibleSuperGemPosition = new List<Entity>();

		public void Dispose() {
			matches.Clear();
			validSwappedEntities.Clear();
			possibleSuperGemPosition.Clear();
		}

		public void OnProcessInput() {
			
			if(!round.playing || round.isPaused) return;

			foreach (var touch in TouchInput.touches) {
				var pos = boardView.boardCamera.ScreenToWorldPoint(touch.position);
				var local = boardView.transform.InverseTransformPoint(pos);

				if (touch.phase == TouchPhase.Began)
				{
					var entity = grid.GetItem(local);

					if (entity != null && entity.canInteract)
					{
						bool processTapped = true;

						if (entity.swappable)
						{
							touchId = touch.id;
							touchStartPos = local;
						}
						if (entity.triggerByDoubleTapping)
						{
							if (!entity.triggered)
							{
								// A successful double tap counts as a move and fires the trigger
								// in place of a normal Tap event.
								if (Engine.time < touchTime + doubleTapInterval)
								{
									round.movesMade++;
									events.MoveMade();
									entity.triggered = true;

									var match = new Match{ type = Match.Type.TriggerByTap, activeEntity = entity } ;
									events.Trigger(entity, TriggerType.Tap, match);
									processTapped = false;
								}
								else
									touchTime = Engine.time;
							}
						}

						if (processTapped)
							events.Tap(entity);
					}
				}
				else if (touch.phase == TouchPhase.Moved && touchId == touch.id)
				{
					var delta = local - touchStartPos;
					var deltaX = Mathf.Abs(delta.x);
					var deltaY = Mathf.Abs(delta.y);

					if (deltaX > dragThreshold || deltaY > dragThreshold) // user started dragging - swap!
					{
						ComputeInputCoordinates(delta, deltaX, deltaY);
						// Resetting the id makes one drag produce only one swap.
						touchId = -1;
					}
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					touchId = -1;
				}
			}
		}

		/// <summary>
		/// Picks the axis with the larger movement; ties go to the vertical axis. For a delta of
		/// (0.3, -0.1) from cell (2,4), the swap target is (3,4).
		/// </summary>
		void ComputeInputCoordinates(Vector2 delta, float deltaX, float deltaY)
		{
			var fromX = (int)Math.Round(touchStartPos.x);
			var fromY = (int)Math.Round(touchStartPos.y);

			if(deltaX > deltaY) {
				int toX = delta.x > 0 ? fromX + 1 : fromX - 1;
				Swap(fromX, fromY, toX, fromY);
			} else {
				int toY = delta.y > 0 ? fromY + 1 : fromY - 1;
				Swap(fromX, fromY, fromX, toY);
			}
		}

		void Swap(int fromX, int fromY, int toX, int toY) {
			var from = new IntVector2(fromX, fromY);
            var to = new IntVector2(toX, toY);

			var entity = grid.GetItemIfValid(from);
			var target = grid.GetItemIfValid(to);
			var isSwappable = false;

			// Both cells must lie inside the grid; otherwise the swap is rejected and the
			// not-swappable feedback is shown.
			if(fromX >= 0 && fromX < grid.size.x && fromY >= 0 && fromY < grid.size.y
				&& toX >= 0 && toX < grid.size.x && toY >= 0 && toY < grid.size.y)
			{
				var targetField = grid.GetField(to);
				isSwappable = IsSwappable(entity, target, targetField);
			}

            if(isSwappable) {
				executeMove.ExecuteSwap(entity, target, from, to);
			} else {
				events.ShowEntityIsNotSwappableTo(entity, to);
			}
		}

		/// <summary>
		/// An event handler can allow a swap outright. Otherwise the target field must not block,
		/// and both items must exist, be interactive, be swappable and not already be moving.
		/// </summary>
		public bool IsSwappable(Entity a, Entity b, Entity targetField)
		{
			return events.CheckForValidSwap(a, b, targetField) ||
					(((targetField == null || !targetField.blocking) && (a != null 
					&& a.canInteract && a.swappable && !a.move.active) && (b != null 
					&& b.canInteract && b.swappable && !b.move.active)));
		}	

		/// <summary>
		/// Collects matches for the arriving entities and returns them. matches is cleared first,
		/// so the returned list holds only this call's results.
		/// </summary>
		public List<Match> OnProcessArrivingEntities(List<Entity> arrivingEntities)
		{
			validSwaps = 0;
			matches.Clear();

			foreach (var arrivingEntity in arrivingEntities)
			{
				if (arrivingEntity.swap.active && arrivingEntity.triggerBySwapping && events.CheckForValidTriggerBySwapping(arrivingEntity))
				{
					matches.Add(new Match{ type = Match.Type.TriggerBySwap, activeEntity = arrivingEntity });
					MarkSwapAsValid(arrivingEntity);
				}
				else
				{
					var match = findMatches.FindMatchAtPosition((IntVector2)arrivingEntity.position, grid.items, false, false);
					if (match != null)
					{
						// A match made by a swapped item is a swap match and any other is a
						// cascade. A cascade records its spawn-capable members, replacing those of
						// an earlier cascade.
						if (arrivingEntity.swap.active)
						{
							match.type = Match.Type.Swap;
						}
						else
						{
							match.type = Match.Type.Cascade;
							possibleSuperGemPosition.Clear();
							foreach (var matched in match.entities)
							{
								if (matched.possibleSpawnPosition)
									possibleSuperGemPosition.Add(matched);
							}
						}
						match.activeEntity = arrivingEntity;
						matches.Add(match);
						MarkSwapAsValid(arrivingEntity);
					}
				}

				// A placeholder partner is destroyed once its swap has arrived.
				if (arrivingEntity.swap.active && arrivingEntity.swap.partner.type == EntityType.Placeholder)
				{
					pool.DestroyEntity(arrivingEntity.swap.partner);
				}
			}

			// Each valid swap puts both partners in the list, so one swap adds one move even if
			// both partners matched.
			round.movesMade += validSwappedEntities.Count / 2;
			if (validSwappedEntities.Count >= 2)
			{
				events.MoveMade();
			}

			foreach (var arrivingEntity in arrivingEntities)
			{
				// invalid swaps move back to where they came from
				if (arrivingEntity.swap.active && !validSwappedEntities.Contains(arrivingEntity))
				{
					// Sends the item from its move target back to its swap origin over 0.12
					// seconds.
					arrivingEntity.Move(arrivingEntity.move.target, arrivingEntity.swap.from, 0.12f, false, 0f);
				}
				else
				{
					events.EntityArrived(arrivingEntity);
				}
			}

			validSwappedEntities.Clear();
			return matches;
		}

        /// <summary>
        /// Only the entity is checked against the list. The first call for a swap stores both
        /// partners, so a later call for the partner does nothing.
        /// </summary>
        private void MarkSwapAsValid(Entity entity)
        {
	        if (entity.swap.active && !validSwappedEntities.Contains(entity))
	        {
		        validSwappedEntities.Add(entity);
		        validSwappedEntities.Add(entity.swap.partner);
		        validSwaps++;
		        executeMove.ConfirmValidMove();
	        }
        }
	}
}
