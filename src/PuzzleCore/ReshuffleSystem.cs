/*
 * Reshuffles the board on request. RequestReshuffle sets a flag, and ReshuffleIfNeccessary acts on
 * it only when the system is idle and enabled, the round is playing, nothing moves and no delayed
 * action is waiting. The animated path gathers eligible views at the level center, reassigns
 * types, builds new views, moves them back out, and then clears active.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PuzzleCore
{
	public class ReshuffleSystem : Controller
	{
		[Inject] private Pool pool;
		[Inject] private Grid grid;
		[Inject] private FindMatches findMatches;
		[Inject] private DelayedActionSystem delayedAction;
		[Inject] private SmartAssignment smartAssignment;
		[Inject] private Round round;
		[Inject] private ViewFactory viewFactory;
		[Inject] private TrackingData trackingData;
		private const float hintDelay = 6f;
		private const float duration = 0.5f;

		/// <summary>
		/// True from the start of an animated reshuffle until its second delayed action runs; no
		/// new reshuffle starts meanwhile.
		/// </summary>
		public bool active;
		public bool enabled = true;
		private bool reshuffleRequested;
		private List<Entity> entitiesThatNeedViews = new List<Entity>();

		public void Reset()
		{
			reshuffleRequested = false;
		}

		public void ReshuffleIfNeccessary()
		{
			if (active || !enabled)
				return;
			if (!round.playing)
				return;
			if (AreEntitiesStillMoving())
				return;
			if (delayedAction.HasScheduledAction)
				return;

			// A request survives blocked calls until a call passes every check.
			if (reshuffleRequested)
			{
				DoReshuffleWithAnimation();
				reshuffleRequested = false;
			}
		}

		public bool AreEntitiesStillMoving()
		{
			for (int i = 0; i < pool.entities.Count; i++)
			{
				Entity e = pool.entities[i];
				if (e.move.active)
				{
					return true;
				}
			}
			return false;
		}

		public void DoReshuffleWithAnimation()
		{
			active = true;
			var center = round.currentLevel.size / 2;
			
			foreach (Entity e in pool)
			{
				if (e.swappable && e.canMatch && e.canBeReshuffled && e.view != null)
				{
					// Only swappable, matchable, reshufflable entities that have views move; the
					// rest stay in place.
					e.view.MoveView(e.position, center, duration);
				}
			}

			delayedAction.After(duration, () =>
			{
				// Reshuffle entities and create new views off screen
				DoReshuffle();
				foreach (Entity e in entitiesThatNeedViews)
				{
					viewFactory.Create(e);
				}
				entitiesThatNeedViews.Clear();

				// Animate them into the field after the reshuffle
				foreach (Entity e in pool)
				{
					if (e.swappable && e.canMatch && e.canBeReshuffled && e.view != null)
					{
						e.view.MoveView(center, e.position, duration);
					}
				}
				delayedAction.After(duration, () => active = false);
			});
		}

		/// <summary>
		/// Wipes type, view and prefab of each eligible entity and lets smartAssignment choose new
		/// types. It retries up to ten times until a possible move exists; if none is found, the
		/// tenth assignment stays. The views are destroyed here, so callers must recreate them from
		/// entitiesThatNeedViews.
		/// </summary>
		public void DoReshuffle()
		{
			int attempts = 0;
			do
			{
				// Each attempt adds every entity again, so only the last attempt's list is kept.
				entitiesThatNeedViews.Clear();
				foreach (Entity e in pool)
				{
					// Make sure we don't reshuffle boosters or off screen entities
					if (e.swappable && e.canMatch && e.canBeReshuffled)
					{
						e.type = null;
						if (e.view)
						{
							Obj.Destroy(e.view);
						}
						e.view = null;
						e.prefab = null;
						e.needsSmartAssignment = true;
						entitiesThatNeedViews.Add(e);
					}
				}
				smartAssignment.Assign(grid.items, true);

				if (findMatches.HasPossibleMove(grid.items, true))
				{
					break;
				}
			} while (++attempts < 10);
			
			// Counted once per call, however many attempts ran.
			trackingData.reshuffles++;
		}

		public virtual void RequestReshuffle()
		{
			reshuffleRequested = true;
		}
	}
}
