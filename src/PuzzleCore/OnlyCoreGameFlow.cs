/*
 * A minimal game flow. It handles win, loss, out-of-moves and extra-moves events by updating user
 * progress, showing panels and playing sounds. It also initializes the current level before
 * starting it.
 */
using System.Collections;
using Alsanor.Coroutines;

namespace PuzzleCore {

    class OnlyCoreGameFlow : Feature {
        [Inject]
        protected WinPanelView winPanelView;
        [Inject]
        protected LosePanelView losePanelView;
        [Inject]
        protected Sounds sounds;
        [Inject]
        protected Round round;
        [Inject]
        protected InitLevel initLevel;
        [Inject]
        protected User user;
        [Inject]
        protected LevelList levelList;
        [Inject]
        protected Core core;

        public bool OnLevelWon(){
            // The level index stops at the last level, so winning that level replays it.
            if(user.state.currentLevelIndex < levelList.levels.Count - 1){
                ++user.state.currentLevelIndex;
            }
            UserStateHelper.Save(user.state);
            winPanelView.Show();
            sounds.win.Play();
            return true;
        }

        public bool OnOutOfMoves(){
            losePanelView.Show();
            sounds.outOfMoves.Play();
            return true;
        }

        public void OnBuyExtraMoves(){
            // Raising availableMoves raises Round.movesLeft by the same 5.
            round.availableMoves += 5;
        }

        public bool OnLevelLost(){
			// Losing restarts the same level, because the index is unchanged.
			Coroutines.Start(OnInitAndStartLevel());
			return true;
		}

		public IEnumerator OnInitAndStartLevel(){
			// User state is opened lazily on the first level start.
			if (user.state == null) {
				user.state = UserStateHelper.Open();
			}
            return initLevel.Initialize(levelList.levels[user.state.currentLevelIndex]).OnComplete(core.StartLevel);
		}


		public void OnMoveMade(){
		}

        public void OnStartLevel() {
        }
    }

}
