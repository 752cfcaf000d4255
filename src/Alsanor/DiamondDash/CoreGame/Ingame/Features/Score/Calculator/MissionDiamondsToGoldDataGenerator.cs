/*
 * Balance generator that scores no points per removed gem and sets every group and gem-type
 * multiplier to 1.0.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator {
    public class MissionDiamondsToGoldDataGenerator : IBalanceDataGenerator {
        #region IBalanceDataGenerator Implementation
        /// <summary>
        /// Builds a new struct on each call, with every field set explicitly.
        /// </summary>
        public BalanceData Process() {
            return new BalanceData() {
                ScoreForRemovedGem = 0f,
                ScoreBigGroupMultiplier = 1.0f,
                ScoreMediumGroupMultiplier = 1.0f,
                ScoreSmallGroupMultiplier = 1.0f,
                BoostBombMultiplier = 1.0f,
                MagicFireMultiplier = 1.0f
            };
        }
        #endregion
    }
}
