/*
 * Holds the per-round model and a tutorial feature that shows one text step at a time. The round
 * tracks moves, objectives and play state. The tutorial resets its step on level initialization
 * and advances it on each processed match. It shows that step's text, or nothing once the steps
 * run out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
    [System.Serializable]
    public class TutorialStep {
        public string text;
    }

    public class Round : Model, IPausable {
		public int currentTutorialStep;
		public int movesMade;
		public Level currentLevel;
		public bool playing;
		public bool isPaused;
		public bool started;


		public int availableMoves;
        public int cascade;
        public double startTime;
        public List<Objective> objectiveProgress = new List<Objective>();

		/// <summary>
		/// For example, 20 available and 7 made leaves 13; buying moves raises this value.
		/// </summary>
		public int movesLeft { get { return availableMoves - movesMade; } }

		public bool IsLevelConfigLoaded(){
			return currentLevel != null;
		}

		/// <summary>
		/// Requires currentLevel to be set. Builds one Objective for each of the level's
		/// objectives.
		/// </summary>
		public void SetupRound() {
			movesMade = 0;
            cascade = 0;
            started = false;
            playing = false;
            objectiveProgress.Clear();

            if (currentLevel.objectives != null) {
                foreach (var item in currentLevel.objectives) {
                    objectiveProgress.Add(new Objective(item));
                }
            }
		}

        public void StartRound() {
            started = true;
            startTime = Engine.epochTime;
        }

        void IPausable.Pause(bool isPaused) {
            this.isPaused = isPaused;
        }
    }

	public class Tutorial : Feature {

		[Inject]
		TutorialView view;

		[Inject]
		Round round;

		public void OnLevelInitialized(){
			round.currentTutorialStep = 0;
			Update();
		}

		public bool OnProcessMatch(Match match){
			round.currentTutorialStep++;
			Update();
			return false;
		}

		void Update(){
			var level = round.currentLevel;

			// Steps past the end, or a level without steps, clear the text.
			if (level.tutorialSteps != null && round.currentTutorialStep < level.tutorialSteps.Count) {
				view.text = level.tutorialSteps[round.currentTutorialStep].text;
			} else {
				view.text = string.Empty;
			}
		}
	}

}
