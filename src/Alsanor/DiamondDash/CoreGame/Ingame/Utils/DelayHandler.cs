/*
 * A one-shot timer that must be polled. StartDelay sets an absolute deadline of Engine.time plus
 * the delay and re-arms the timer. Each Update fires the callback once after the deadline passes,
 * and TryExecute fires it at once if it has not fired yet. A callback has to be given through the
 * constructor or SetListener before it fires.
 */
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils {
    using System;

    public class DelayHandler {
        public delegate void TimeIsUpCallback();

        /// <summary>
        /// An absolute time compared with Engine.time. Before StartDelay it is 0, so once
        /// Engine.time is above 0, Update fires right away.
        /// </summary>
        private float _timeToWait;
        private bool _executed;
        private TimeIsUpCallback _callback;

        public DelayHandler() {
        }

        public DelayHandler (TimeIsUpCallback callback) {
            _callback = callback;
        }

        public void SetListener (TimeIsUpCallback callback) {
            if (callback == null) {
                throw new System.ArgumentNullException("DelayHandler Failure: no callback defined!");
            }
            _callback = callback;
        }

        public void StartDelay (float delayTime) {
            _timeToWait = Engine.time + delayTime;
            _executed = false;
        }

        public void Update () {
            if (Expired ()) {
                TryExecute ();
            }
        }

        public void TryExecute() {
            if (!_executed) {
                Execute();
            }
        }

        public bool Expired () {
            // The comparison is strict, so at exactly the deadline the timer has not yet expired.
            return _timeToWait < Engine.time;
        }

        /// <summary>
        /// The executed flag is set before the null check and the call, so a missing or throwing
        /// callback is not retried until StartDelay re-arms the timer.
        /// </summary>
        private void Execute() {
            _executed = true;
            if (_callback == null) {
                throw new ArgumentNullException ("DelayHandler Failure: no callback defined!");
            }
            _callback ();
        }
    }
}
