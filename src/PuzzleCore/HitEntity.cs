/*
 * Damages entities on a grid cell and its four orthogonal neighbors: it lowers hitpoints, fires
 * trigger and hit events, schedules removal, and credits level objectives with a flying sprite.
 * HitPosition and HitNeighbors choose the entities and pass each to Hit, which does the
 * bookkeeping and credits objectives for the damage dealt.
 */
using System;
using UnityEngine;

namespace PuzzleCore
{
	public class HitEntity : Controller
	{
		const int LayerCount = 4;

		[Inject]
		Grid grid;

		[Inject]
		Round round;

		[Inject]
		BoardView boardView;

		[Inject]
		Events events;

		[Inject]
		DelayedActionSystem delayedAction;

		[Inject]
		IObjectiveListView objectiveListView;

		Camera objectiveCanvasCamera;

		readonly IntVector2[] neighborOffset =
		{
			new IntVector2(0, -1),
			new IntVector2(-1, 0),
			new IntVector2(1, 0),
			new IntVector2(0, 1)
		};

		readonly AssetProxy<FlyUpView> flyUpView = AssetLoader.LoadLater<FlyUpView>("FX/FlyUp");


		public void HitPositionAndNeighbors(Entity target, int amount = 1, Match match = null, float timeToRemove = 0.0f)
		{
			HitPosition(target, amount, match, timeToRemove);
			HitNeighbors(target, amount, match, timeToRemove);
		}

		/// <summary>
		/// Hits the cell's layers from the top (3) down, stopping after a hitBlocking entity.
		/// Example: a blocker on layer 3 above a target on layer 1 takes the hit, and the target is
		/// spared. The target itself stands for its own layer.
		/// </summary>
		public void HitPosition(Entity target, int amount = 1, Match match = null, float timeToRemove = 0.0f)
		{
			IntVector2 gridPosition = target.gridPosition;

			for (int layer = LayerCount - 1; layer >= 0; layer--)
			{
				Entity e = layer == (int)target.layer ? target : grid.GetEntityIfValid(layer, gridPosition);

				if (e != null)
				{
					Hit(e, amount, match, timeToRemove);

					if (e.hitBlocking)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Hits every layer of each in-grid neighbor without blocking, but only entities flagged
		/// hittableByNeighbors.
		/// </summary>
		public void HitNeighbors(Entity target, int amount = 1, Match match = null, float timeToRemove = 0.0f)
		{
			IntVector2 gridPosition = target.gridPosition;

			foreach (IntVector2 delta in neighborOffset)
			{
				IntVector2 position = gridPosition + delta;

				if (grid.IsValidPosition(position))
				{
					for (int layer = 0; layer < LayerCount; layer++)
					{
						Entity e = grid.GetEntity(layer, position);

						if (e != null && e.hittableByNeighbors)
						{
							Hit(e, amount, match, timeToRemove);
						}
					}
				}
			}
		}

		/// <summary>
		/// Entities that are not hitable are skipped entirely. Otherwise damage applies only when
		/// the entity is destructable and the event check allows it, and the hit event fires either
		/// way.
		/// </summary>
		public void Hit(Entity e, int amount = 1, Match match = null, float timeToRemove = 0.0f)
		{
			if (!e.hitable)
			{
				return;
			}

			if (e.destructable && events.CanBeDestroyed(e, match))
			{
				// Damage is clamped to the remaining hitpoints: amount 3 against 2 hitpoints
				// removes 2 and credits 2. At 0 hitpoints nothing is dealt or credited.
				amount = Math.Min(amount, e.hitpoints);
				if (amount > 0)
				{
					if (e.hitpoints > 0)
					{
						e.hitpoints -= amount;

						// The hitpoint trigger fires once, on the first hit that lands.
						if (!e.triggered && e.triggerByHitting)
						{
							e.triggered = true;
							events.Trigger(e, TriggerType.Hitpoint, match);
						}

						if (e.view != null && e.hitpoints <= 0)
						{
							e.view.DestroyView();
						}
					}

					FulfillObjectiveIfNecessary(e, amount);
				}

				// Removal is set for timeToRemove when positive, otherwise the current engine
				// time. Entities already marked for destruction keep their time.
				if (e.hitpoints <= 0 && e.destroyOnZeroHitpoints && !e.willBeDestroyed)
				{
					e.timeToRemove = timeToRemove > 0 ? timeToRemove : Engine.time;
				}
			}

			events.Hit(e, match);
		}

		public void FulfillObjectiveIfNecessary(Entity e, int amount = 1)
		{
			// objectiveType overrides the entity type. An objective with the default color accepts
			// any color, and only objectives still needing items are credited.
			string objectiveType = e.objectiveType != null ? e.objectiveType : e.type;

			Objective objective = round.objectiveProgress.Find(o => o.type == objectiveType && (o.color == e.color || o.color == default(EntityColor)) && o.NeededAmountActual > 0);

			if (objective != null)
			{
				FlySpriteToObjectiveViewAndUpdateAmount(e, amount, objective);
			}
		}

		private void FlySpriteToObjectiveViewAndUpdateAmount(Entity e, int amount, Objective objective)
		{
			FlyUpView flyUp = Obj.Create(flyUpView.asset, boardView.gameObject, e.position);

			// The canvas camera is looked up once and cached.
			if (objectiveCanvasCamera == null)
			{
				objectiveCanvasCamera = objectiveListView.ObjectivesContainer.GetComponentInParent<Canvas>().worldCamera;
			}

			// Converts the objective view's position to screen space with the canvas camera, then
			// to a board-camera world point, so the sprite can fly between the two views.
			Vector3 objectivePositionScreen = objectiveListView.GetPositionOfObjectiveView(objective);
			Vector2 objectivePosOnCanvas = RectTransformUtility.WorldToScreenPoint(objectiveCanvasCamera, objectivePositionScreen);
			Vector3 objectivePositionOnBoardLayer = boardView.boardCamera.ScreenToWorldPoint(objectivePosOnCanvas);

			float timeToReachTarget = flyUp.FlyToPos(objective.GetSprite(e), objectivePositionOnBoardLayer);

			// The real amount updates at once, and the displayed amount only after the sprite's
			// flight time.
			objective.currentAmount += amount;

			delayedAction.After(timeToReachTarget, () => { objective.currentAmountVisual += amount; });
		}
	}
}
