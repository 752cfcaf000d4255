/*
 * Counts down a fixed interval from Update calls that pass a time delta, and runs a callback each
 * time the countdown reaches zero, unless paused.
 */
using System;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils
{
    public class TimeScheduler
    {
        private float _delayTime;
        private readonly float _interval;

        /// <summary>
        ///     Callback gets triggered on specified interval
        /// </summary>
        private readonly Action _timeIntervalCompleted;

        public TimeScheduler ( float interval, Action callback, bool paused = false )
        {
            Pause = paused;
            _timeIntervalCompleted = callback;
            _delayTime = _interval = interval;
        }

        public bool Pause { get; set; }

        public void Update ( float delta )
        {
            if ( Pause )
            {
                return;
            }

            _delayTime -= delta;

            if ( !( _delayTime <= 0 ) )
            {
                return;
            }

            if ( _timeIntervalCompleted != null )
            {
                _timeIntervalCompleted ();
            }

            // Adding the interval instead of resetting carries any overshoot over. Example:
            // interval 1.0 with deltas of 0.3 reaches -0.2 on the fourth call, fires, and restarts
            // at 0.8. At most one callback fires per Update.
            _delayTime += _interval;
        }
    }
}
