/*
 * An immutable snapshot of round time. All derived values are computed once in the constructor
 * from the time passed, the limit and the bonus.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem
{
    using UnityEngine;

    public struct IngameTimeInfo
    {
        /// <summary>
        /// A time limit equal to this value marks an endless round.
        /// </summary>
        public const int NoTimeLimit = -1;

        #region SerializeFields & Attributes

        private readonly float _passedTime;
        private readonly int _timeLimit;
        private readonly float _bonusTime;

        private readonly bool _isEndlessTime;
        private readonly bool _isTimeLeft;
        private readonly bool _hasGainedBonusTime;

        private readonly float _countDownCountdownTime;
        private readonly float _countDownTimeIncludingTimeBonus;

        #endregion

        #region Constructor

        /// <summary>
        /// Example: limit 60, passed 50, bonus 15 gives countdown 10 and countdown with bonus
        /// clamp(25, 0, 60) = 25, so time is left. With passed 70 and bonus 5, the result is
        /// clamped to 0, IsTimeLeft is false and the plain countdown is -10.
        /// </summary>
        public IngameTimeInfo(float timePassed, int timeLimit, float bonus)
        {
            _passedTime = timePassed;
            _timeLimit = timeLimit;
            _bonusTime = bonus;

            _hasGainedBonusTime = _bonusTime > 0;
            _isEndlessTime = timeLimit == NoTimeLimit;

            if (_isEndlessTime)
            {
                // Endless rounds report -1 for both countdowns and always have time left.
                _countDownCountdownTime = -1;
                _countDownTimeIncludingTimeBonus = -1;
                _isTimeLeft = true;
            }
            else
            {
                _countDownTimeIncludingTimeBonus =
                    Mathf.Clamp(timeLimit - _passedTime + bonus, 0, timeLimit);

                _countDownCountdownTime = timeLimit - _passedTime;

                _isTimeLeft = _countDownTimeIncludingTimeBonus > 0;
            }
        }

        #endregion

        #region Properties

        public bool IsTimeLeft
        {
            get { return _isTimeLeft; }
        }

        public bool HasGainedBonusTime
        {
            get { return _hasGainedBonusTime; }
        }

        public bool IsEndless
        {
            get { return _isEndlessTime; }
        }

        public float CountdownTimePrecise
        {
            get { return _countDownCountdownTime; }
        }

        public int CountdownTimeInSeconds
        {
            // Rounded up, so 9.2 seconds shows as 10 and the display reaches 0 only when the time
            // has fully run out.
            get { return Mathf.CeilToInt(CountdownTimePrecise); }
        }

        public float CountdownAndBonusTimePrecise
        {
            get { return _countDownTimeIncludingTimeBonus; }
        }

        public int CountdownAndBonusTimeInSeconds
        {
            get { return Mathf.CeilToInt(CountdownAndBonusTimePrecise); }
        }

        public int TimeBonusInSeconds
        {
            // Unlike the countdowns, the bonus is rounded to the nearest second.
            get { return Mathf.RoundToInt(_bonusTime); }
        }

        public int TimeLimitInSeconds
        {
            get { return _timeLimit; }
        }

        public int TimePassedInSeconds
        {
            get { return Mathf.CeilToInt(_passedTime); }
        }

        #endregion
    }
}
