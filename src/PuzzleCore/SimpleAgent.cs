/*
 * Plays automatically. Each time entities settle, it scores every possible move and executes the
 * one with the highest score.
 */
using System.Collections.Generic;
using System.Linq;

namespace PuzzleCore {
	class SimpleAgent : Feature {
		[Inject]
		Grid grid;

		[Inject]
		FindMatches findMatches;

		[Inject]
		ExecuteMoveController executeMove;

		[Inject]
		Round round;


		public SimpleAgent() {
		}

		public void OnEntitiesSettled() {
			var allPossibleMoves = findMatches.FindAllPossibleMoves(grid.items);
			if (allPossibleMoves.Count == 0)
				return;

			ScoreMoves(allPossibleMoves);
			var move = allPossibleMoves.MaxBy(a=>a.score);
            executeMove.Execute(move);
		}

		void ScoreMoves(List<PossibleMove> moves) {
			foreach (var possibleMove in moves) {
				var match0 = possibleMove.match0;
				if (match0 != null)
					ScoreMatch(possibleMove, match0);
				var match1 = possibleMove.match1;
				if (match1 != null)
					ScoreMatch(possibleMove, match1);
			}
		}

		void ScoreMatch(PossibleMove move, Match match) {
			foreach (var matchedEntity in match.entities) {
				// The origin moves into the target's position on the swap, so that position is the
				// one scored for it.
				var pos = matchedEntity == move.origin ? move.target.gridPosition : matchedEntity.gridPosition;
				foreach (var entity in grid.GetEntitiesAtPosition(pos))
					ScoreEntity(move, entity);
				// Neighbours hittable by their neighbours count too. An entity next to several
				// matched cells is scored once per cell.
				foreach (var dir in grid.allDirections) {
					var entity = grid.GetLowestEntityIfValid(pos + dir);
					if (entity != null && entity.hittableByNeighbors) {
						ScoreEntity(move, entity);
					}
				}
			}
		}

		void ScoreEntity(PossibleMove move, Entity e) {
			// An entity still needed by an unfinished objective adds 100; otherwise a blocking
			// entity adds 10. So two objective entities (200) outrank fewer than 20 blockers.
			if (round.objectiveProgress.Any(a=>a.type == (e.objectiveType ?? e.type) && a.currentAmount < a.targetAmount)) {
				move.score += 100;
			} else if (e.blocking) {
				move.score += 10;
			}
		}
	}
}
