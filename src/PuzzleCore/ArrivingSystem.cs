/*
 * Keeps a public list of entities marked as arriving. CleanupArrivingEntities switches off the
 * swap state of each listed entity and then empties the list, so HasArrivingEntities reads false
 * afterwards.
 */
using System.Collections.Generic;

namespace PuzzleCore {
	public class ArrivingSystem : Controller {
		[Inject]
		private Events events;

		public bool debugMoveMode;
		public List<Entity> arrivingEntities = new List<Entity>();
		public bool enabled = true;

		public bool HasArrivingEntities => arrivingEntities.Count > 0;

		public List<Match> FindMatches() {
			if (!enabled) {
				return new List<Match>();
			}

			return new List<Match>();
		}

		public void CleanupArrivingEntities() {
			foreach (var e in arrivingEntities) {
				e.swap.active = false;
			}
			arrivingEntities.Clear();
		}
	}
}
