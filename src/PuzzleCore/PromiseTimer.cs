using System;
using System.Collections.Generic;

namespace PuzzleCore {

	/// <summary>
	/// Waits advance only on time passed into Update, so nothing resolves without Update calls.
	/// </summary>
	public class PromiseTimer : IPromiseTimer {
		private List<PredicateWait> waiting = new List<PredicateWait>();
		private float curTime;

		/// <summary>
		/// Returns a new IPromise that will be resolved once the provided timespan has elapsed.
		/// </summary>
		public IPromise WaitFor( float seconds ) {
			return WaitUntil( t => t.elapsedTime >= seconds );
		}

        /// <summary>
        /// Returns a new IPromise that will be resolved once the function provided returns false.
        /// </summary>
        /// <param name="predicate">
        /// The method that gets invoked every update until it returns False.
        /// </param>
		public IPromise WaitWhile( Func<TimeData, bool> predicate ) {
			return WaitUntil( (t) => !predicate( t ) );
		}

		/// <summary>
		/// Returns a new IPromise that will be resolved once the function provided returns true.
		/// </summary>
		/// <param name="predicate">
		/// The method that gets invoked every update until it returns True.
		/// </param>
		public IPromise WaitUntil( Func<TimeData, bool> predicate ) {
			var promise = new Promise();
			var waitData = new PredicateWait {
				timeStarted = curTime,
				pendingPromise = promise,
				timeData = default(TimeData),
				predicate = predicate
			};
			waiting.Add( waitData );

			return promise;
		}

		public void Update( float deltaTime ) {
			curTime += deltaTime;

			// A new wait is first checked on the next Update, so WaitFor(0) resolves then, not
			// immediately.
			int i = 0;
			while ( i < waiting.Count ) {
				PredicateWait wait = waiting[i];

				// Times count from curTime at creation: started 2.0, checks at 2.5 then 2.7 give
				// elapsed 0.5, 0.7 and delta 0.2.
				float newElapsedTime = curTime - wait.timeStarted;
				wait.timeData.deltaTime = newElapsedTime - wait.timeData.elapsedTime;
				wait.timeData.elapsedTime = newElapsedTime;

				bool waitFinished;
				try {
					waitFinished = wait.predicate( wait.timeData );
				}
				catch ( Exception ex ) {
					wait.pendingPromise.Reject( ex );
					// No i++ here, because RemoveAt shifts the next wait into index i.
					waiting.RemoveAt(i);
					continue;
				}

				if ( waitFinished ) {
					wait.pendingPromise.Resolve();
					waiting.RemoveAt( i );
				}
				else {
					i++;
				}
			}
		}
	}
}
