/*
 * Animates the entities in the movingEntities group each frame. An entity waits until delayTime
 * passes move.delay, then moves in a straight line from origin to target over duration. On arrival
 * it snaps to target, is marked inactive and leaves the group. Its view is hidden while isWaiting
 * is set, and a synced entity copies its position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
	public class MoveSystem : Controller {
		public const float DefaultTimePerUnit = 0.12f;

		public static MoveSystem instance;

		[Inject]
		private Events events;

		public float timePerUnit = DefaultTimePerUnit;

		public Group<Entity> movingEntities = new Group<Entity>();

		public MoveSystem() {
			MoveSystem.instance = this;
		}

		public bool HasMovingEntities => movingEntities.Count > 0;

		public void ProcessMovingEntities() {
			foreach (var e in movingEntities) {
				e.move.delayTime += Engine.deltaTime;

				if (e.move.delayTime > e.move.delay) {
					e.move.isWaiting = false;
					e.move.time += Engine.deltaTime;

					if (e.move.time < e.move.duration) {
						// Fraction of the move done: with duration 0.24 and time 0.06, f is 0.25,
						// a quarter of the way.
						var f = e.move.time / e.move.duration;
						e.position = Vector2.Lerp(e.move.origin, e.move.target, f);
					} else {
						e.position = e.move.target;
						e.move.approaching = true;
						e.move.isWaiting = false;
						e.move.active = false;
						movingEntities.Remove(e);
					}
				}

				UpdateView(e);

				if (e.move.syncedEntity != null) {
					e.move.syncedEntity.position = e.position;
					UpdateView(e.move.syncedEntity);
				}
			}
		}

		private void UpdateView(Entity e) {
			if (e.view != null) {
				if (e.move.isWaiting) {
					e.view.Hide();
				} else {
					e.view.Show();
				}
			}

			if (e.view != null) {
				e.view.UpdateView();
			}
		}
	}
}
