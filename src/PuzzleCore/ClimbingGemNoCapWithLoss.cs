/*
 * Climbing gems spawn without the objective cap, and the first gem to leave the board stops play
 * and reports a lost level 0.6 seconds later.
 */
using UnityEngine;

namespace PuzzleCore {
	public class ClimbingGemNoCapWithLoss : ClimbingGemWithCapNoLoss
	{
		[Inject]
		private Events events;

		protected override bool IsUsingObjectiveAsSpawnCap() {
			return false;
		}

		/// <summary>
		/// The round.playing check makes only the first departing gem end the round; later
		/// departures in the same wave do nothing.
		/// </summary>
		protected override void HandleClimbingGemLeavingBoard() {
			if (!round.playing) return;
			round.playing = false;
			delayedActionSystem.After(0.6f, () => events.LevelLost());
		}


	}
}
