/*
 * Runs callbacks once Engine.time reaches their due time. Update first scans each pooled entity's
 * delayedActions, passing the entity to every due action, then scans the system-wide list filled
 * by After. Exceptions are logged and scanning continues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
	public class DelayedActionSystem : Controller {
		[Inject]
		private Pool pool;

		private List<DelayedAction> delayedActions = new List<DelayedAction>();

		/// <summary>
		/// With Engine.time at 10 and delay 0.5, the action runs on the first Update at or after
		/// 10.5.
		/// </summary>
		public void After(float delay, Action action) {
			var delayedAction = new DelayedAction {
				time = Engine.time + delay,
				action = action
			};
			delayedActions.Add(delayedAction);
		}

		public void Update() {
			foreach (var e in pool) {
				if (e.delayedActions != null) {
					for (var i = e.delayedActions.Count - 1; i >= 0; i--) {
						var action = e.delayedActions[i];

						if (Engine.time >= action.time) {
							e.delayedActions.RemoveAt(i);

							try {
								action.action(e);
							} catch (Exception exception) {
								Debug.LogException(exception);
							}
						}
					}
				}
			}

			for (var i = delayedActions.Count - 1; i >= 0; i--) {
				var action = delayedActions[i];

				if (Engine.time >= action.time) {
					// The action is removed before the call, so a throwing action is not retried.
					// The backward scan leaves any action added by After during this pass for the
					// next Update.
					delayedActions.RemoveAt(i);

					try {
						action.action();
					} catch (Exception exception) {
						Debug.LogException(exception);
					}
				}
			}
		}

		public bool HasScheduledAction => delayedActions.Count > 0 || AnyEntityHasDelayedAction();

		private bool AnyEntityHasDelayedAction() {
			for (var i = 0; i < pool.entities.Count; i++) {
				if (!pool.entities[i].delayedActions.IsNullOrEmptyCollection()) {
					return true;
				}
			}

			return false;
		}

	}
}
