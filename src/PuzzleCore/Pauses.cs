/*
 * Counts pause requests by token and tells every IPausable to pause when the first token arrives
 * and to resume when the last token is released.
 */
using PuzzleCore;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
    public class Pauses : Feature, IDisposable {

        [Inject]
        Events events;

        IEnumerable<IPausable> pausables;
        List<object> tokens = new List<object>();
        public void Dispose() {
            pausables = null;
            tokens.Clear();
        }

        public void OnLevelInitialized() {
            // Pausables are fetched once per level, and OnPauseGameplay iterates them.
            pausables = Injector.GetAll<IPausable>();
        }

        
		public void OnPauseGameplay(object token, bool isPaused) {
			// Removing before the check and adding after it means only the first pause and the
			// last unpause reach the pausables. For example, pause A calls Pause(true), pause B
			// does nothing, unpause A does nothing, and unpause B calls Pause(false).
			if (!isPaused) {
				tokens.Remove(token);
			}

			if (tokens.Count == 0) {
				foreach (var p in pausables) {
					p.Pause(isPaused);
				}
			}
			if (isPaused) {
				tokens.Add(token);
			}
		}
    }
}
