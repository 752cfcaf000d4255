/*
 * Value struct of score tuning numbers that generators fill and calculators receive, with one
 * lookup that maps a group size to its multiplier.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score {
    public partial struct BalanceData {
        #region Value based formular attributes
        public float ScoreForRemovedGem { get; set; }

        public float ScoreBigGroupMultiplier { get; set; }

        public float ScoreMediumGroupMultiplier { get; set; }

        public float ScoreSmallGroupMultiplier { get; set; }

        #endregion Value based formular attributes

        #region Gem type based formular attributes

        public float BoostBombMultiplier { get; set; }

        public float MagicFireMultiplier { get; set; }

        /// <summary>
        /// Example: size 4 gives small, 7 gives medium and 8 gives big; sizes below 5, including 0
        /// and negatives, fall through to small.
        /// </summary>
        public float GetMultiplierForGroupSize(int groupSize) {
            if (groupSize >= 5 && groupSize < 8) {
                return ScoreMediumGroupMultiplier;
            } else if (groupSize >= 8) {
                return ScoreBigGroupMultiplier;
            }
            return ScoreSmallGroupMultiplier;
        }

        #endregion Gem type based formular attributes
    }

}
