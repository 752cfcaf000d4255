/*
 * Applies found matches in order. A TriggerBySwap match fires the active entity's swap trigger
 * once, guarded by its triggered flag. Any other match raises ProcessMatch, hits each entity and
 * its neighbours, clears matched, and plays a sound for the round's cascade count before
 * incrementing that count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
	public class ProcessMatchesSystem : Controller {
		[Inject]
		private HitEntity hitEntity;

		[Inject]
		private Sounds sounds;

		[Inject]
		private Round round;

		[Inject]
		private Events events;

		[Inject]
		private TrackingData trackingData;

		public void ProcessMatches(List<Match> matches) {
			foreach (var match in matches) {
				Engine.Log("Match", match.ToLogString());

				if (match.type == Match.Type.TriggerBySwap) {
					if (!match.activeEntity.triggered) {
						match.activeEntity.triggered = true;
						events.Trigger(match.activeEntity, TriggerType.Swap, match);
					}
					match.activeEntity.matched = false;
				} else {
					events.ProcessMatch(match);

					foreach (var e in match.entities) {
						hitEntity.HitPositionAndNeighbors(e, 1, match);
						e.matched = false;
					}

					sounds.PlayMatchSound(round.cascade++);
					trackingData.cascades++;
				}
			}
		}
	}
}
