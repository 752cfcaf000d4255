/*
 * Keeps the running score for one game, turns gem groups into points through a calculator built
 * from stored balance data, and passes each changed total to the active score view and to one
 * mode-specific event. Callers must call GenerateBalanceData before CreateCalculator. Configure
 * sets the game mode that later decides the score penalty and which event fires.
 */
using System;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score {
    public class ScoreSystem : Controller {
        #region External dependencies
        [Inject] ScoreViewHandler _scoreViewHandlerScoreView;
        [Inject] Events _events;
        [Inject] MagicFiremodeSystem _firemodeSystem;
        #endregion

        #region Internal Members
        /// <summary>
        /// Null until GenerateBalanceData runs; CreateCalculator throws while it is null.
        /// </summary>
        BalanceData? _data;
        GameMode _currentGameMode;
        int _score;
        #endregion

        public int Score {
            get {
                return _score;
            }
        }

        public bool ScoreAvailable { get; private set; }

        /// <summary>
        /// Also switches the view handler to the view for this mode, or hides all views when score
        /// is not available.
        /// </summary>
        public void Configure(bool scoreAvailable, GameMode mode) {
            ScoreAvailable = scoreAvailable;
            _currentGameMode = mode;
            _scoreViewHandlerScoreView.Configure(scoreAvailable, mode);
        }

        public void GenerateBalanceData(IBalanceDataGenerator generator) {
            _data = generator.Process();
        }

        public IScoreCalculator CreateCalculator<T>() where T : IScoreCalculator, new() {
            if (_data == null) { throw new NullReferenceException("ScoreSystem Failure: no balance data available!"); }
            IScoreCalculator calculator = new T();
            calculator.ApplyBalanceData(_data.Value);
            return calculator;
        }

        public void UpdateScore(int groupSize, IScoreCalculator calculator) {
            // The calculation mode follows the fire mode system at the moment of the call.
            int addScore = calculator.Process(groupSize, _firemodeSystem.IsActive ? CalculationMode.FireMode : CalculationMode.Default);
            UpdateScore(addScore);
        }

        /// <summary>
        /// Penalty factor taken from the current total, with strict thresholds: 1,300,000 gives
        /// 0.3, 1,600,000 gives 0.02, and exactly 1,500,000 still gives 0.3.
        /// </summary>
        float MalusForScore(int score) {
            float retVal = 1.0f;
            if (score > 1500000) {
                retVal = 0.02f;
            } else if (score > 1200000) {
                retVal = 0.3f;
            }
            return retVal;
        }

        public void UpdateScore(int addScore) {
            // Zero and negative amounts are dropped before any penalty or event.
            if (addScore <= 0) { return; }
            if (_currentGameMode == GameMode.CountScore) {
                float malus = MalusForScore(_score);
                // Example: at a score of 1,300,000 an add of 500 becomes RoundToInt(0.3 * 500) =
                // 150 before RoundOff with 10 is applied.
                addScore = Mathf.RoundToInt(malus * addScore);

                addScore = DiamondDash.Utils.MathUtils.RoundOff(addScore, 10);
            }

            int old = _score;
            _score += addScore;
            // The view and the event are skipped when the total did not move, as when the
            // penalized gain rounds to nothing.
            if (_score != old) {
                _scoreViewHandlerScoreView.UpdateScore(_score);
                SendScoreUpdateEvent();
            }
        }

        /// <summary>
        /// DiamondsAsGold and CollectGoldDust both raise GoldChanged, the latter with the score
        /// converted to a gold dust value; GemsAsCoins raises ExtraCoinsChanged, and every other
        /// mode raises ScoreChanged.
        /// </summary>
        void SendScoreUpdateEvent() {
            switch (_currentGameMode) {
                case GameMode.DiamondsAsGold:
                    _events.GoldChanged(_score);
                    break;
                case GameMode.GemsAsCoins:
                    _events.ExtraCoinsChanged(_score);
                    break;
                case GameMode.CollectGoldDust:
                    float goldDustFraction;
                    int goldDustValue;
                    CoreGame.Ingame.Features.Mode.GoldDust.GoldDustGemGroupCalculator.ConvertScoreToGoldDustScore(_score, out goldDustFraction,
                        out goldDustValue);
                    _events.GoldChanged(goldDustValue);
                    break;
                default:
                    _events.ScoreChanged(_score);
                    break;
            }
        }
    }
}
