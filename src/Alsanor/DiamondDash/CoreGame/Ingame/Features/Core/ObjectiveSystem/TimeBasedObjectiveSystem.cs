/*
 * Keeps the round clock by adding up Engine.time deltas while a timer exists and the flow is
 * playing. It rebuilds the Time snapshot on every update. OnLevelInitialized must run first,
 * because it reads the round time and decides IsTimerAvailable, which the flow and
 * WaitForGameFinished rely on. The UpdateGameTime event is raised when the whole-second value
 * changes or when bonus time is added.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem
{
    using PuzzleCore;

    using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;

    using UnityEngine;

    public class TimeBasedObjectiveSystem : Feature
    {
        #region Inject

        [Inject]
        private Events _eventSystem;

        [Inject]
        private Round _currentRound;

        [Inject]
        private DiamondDashFlow _flow;

        [Inject]
        private LevelConfigModel _config;

        #endregion

        #region Attributes

        private int _timeLimit;
        private float _timeBonus;
        private float _lastEngineTime;
        private float _passedTime;
        private int _lastTimeRounded;

        #endregion

        #region Properties

        public bool IsTimerAvailable { get; private set; }

        public IngameTimeInfo Time { get; private set; }

        #endregion

        #region Public Methods

        public void IncreaseTimeBonus(int bonus)
        {
            this.IncreaseTimeBonus((float)bonus);
        }

        public void IncreaseTimeBonus(float bonus)
        {
            // The absolute value is added, so a negative bonus still adds time.
            _timeBonus += Mathf.Abs(bonus);
            this.UpdateTimeInfo(_passedTime);

            _eventSystem.UpdateGameTime(Time);
        }

        #endregion

        #region Feature Methods

        public void OnLevelInitialized()
        {
            _timeLimit = _config.RoundTime;

            // A round time of zero or less means the round has no timer, and passed time is never
            // counted.
            IsTimerAvailable = _timeLimit > 0;
            _passedTime = 0;
            _timeBonus = 0;

            _lastEngineTime = Engine.time;
            _lastTimeRounded = 0;

            this.UpdateTimeInfo(_passedTime);
        }

        public void OnGamePauseStateChanged(bool paused)
        {
            // Moves the reference point on every pause change so the next delta does not include
            // time spent paused.
            _lastEngineTime = Engine.time;
        }

        [Priority(-1000)]
        public void OnPostGameUpdate()
        {
            // Update Time when the Timer is activated and game not ended
            if (IsTimerAvailable && _flow.IsPlaying)
            {
                var deltaTime = Engine.time - _lastEngineTime;
                this._passedTime += deltaTime;
                _lastEngineTime = Engine.time;

                this.UpdateTimeInfo(_passedTime);

                // Listeners get an event only when the rounded-up passed seconds change. For
                // example, moving from 0.0 to 0.02 seconds goes from 0 to 1 and fires, while 0.02
                // to 0.9 does not.
                var oldRoundedTimeValue = _lastTimeRounded;
                _lastTimeRounded = Time.TimePassedInSeconds;

                if (oldRoundedTimeValue != _lastTimeRounded)
                {
                    _eventSystem.UpdateGameTime(Time);
                }
            }
        }

        #endregion

        #region Private Methods

        private void UpdateTimeInfo(float passedTime)
        {
            this.Time = new IngameTimeInfo(passedTime, _timeLimit, _timeBonus);
        }

        #endregion
    }
}
