/*
 * Decides after each update whether the level is won or lost on moves. The board counts as settled
 * only when no delayed action is scheduled and no entity is moving, being removed or arriving. The
 * EntitiesSettled event fires once on each change from busy to settled. Once the board is settled
 * and the round is still playing, objectives are checked before the move limit, so a last move
 * that finishes every objective wins. Both outcomes stop play at once and raise their event half a
 * second later.
 */
namespace PuzzleCore {
    public class MoveBasedObjectiveSystem : Feature {	
		[Inject] Pool pool;
	    [Inject] Round round;
		[Inject] User user;
	    [Inject] Sounds sounds;
		[Inject] Events events;
		[Inject] DelayedActionSystem delayedAction;
	
		[Inject] MoveSystem moveSystem;
		[Inject] RemoveEntitySystem removeEntitySystem;
		[Inject] ArrivingSystem arrivingSystem;
        
		public bool entitiesSettled;

        
        public void OnPostGameUpdate() {
			CheckWinAndLoseCondition();
		}

        
        public void CheckWinAndLoseCondition() {
            // check if objectives are done and out of moves
        	if(delayedAction.HasScheduledAction || moveSystem.HasMovingEntities
				|| removeEntitySystem.didOrWillRemoveEntities
				|| arrivingSystem.HasArrivingEntities)
            {
				entitiesSettled = false;
			}
            else if(!entitiesSettled)
            {
				entitiesSettled = true;
				events.EntitiesSettled();
			}
			
            if(entitiesSettled && round.playing)
            {
				// A level with no objectives never wins through this check.
				if(round.objectiveProgress.Count > 0 && AllObjectivesCompleted())
                {
					WinLevel();
				}
                else if(round.availableMoves > 0 && round.movesMade >= round.availableMoves)
                {
					OutOfMoves();
				}
			}
		}

        
        /// <summary>
        /// An objective counts as done when its visual remaining amount is 0 or below.
        /// </summary>
        private bool AllObjectivesCompleted() {
            for (int i = 0; i < round.objectiveProgress.Count; i++) {
                if(round.objectiveProgress[i].NeededAmountVisual > 0)
                    return false;
            }

            return true;
        }

        
        public void WinLevel() {
			// Clearing playing right away stops further checks here and stops input handling in
			// the touch systems, which return early when the round is not playing.
			round.playing = false;
			if(user.state != null) user.state.gameResult = GameResult.Won;

            // move is over before the level triggers victory
            delayedAction.After(0.5f, ()=> {          
			    events.LevelWon();
            });
		}

        
        public void OutOfMoves() {
			round.playing = false;
			if(user.state != null) user.state.gameResult = GameResult.OutOfMoves;

            // move is over before the level triggers out of moves
            delayedAction.After(0.5f, ()=> {          
			    events.OutOfMoves();
            });
		}
	}
}
