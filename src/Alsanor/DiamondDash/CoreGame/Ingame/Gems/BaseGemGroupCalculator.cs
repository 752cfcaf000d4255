/*
 * Turns a removed gem group into a score. The per-gem score is multiplied by the group size and
 * then by a multiplier chosen from fire mode or the size tier, with the balancing values read from
 * Data on BaseCalculator.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems
{
    public class BaseGemGroupCalculator : BaseCalculator, IScoreCalculator
    {
        public BaseGemGroupCalculator()
        {
            
        }
        
        /// <summary>
        /// For example, with ScoreForRemovedGem 10 and a group of 5 in Default mode, the result is
        /// 50 times the medium multiplier. The cast to int truncates toward zero, so 57.9 becomes
        /// 57.
        /// </summary>
        public int Process(int groupSize, CalculationMode mode = CalculationMode.Default)
        {
            var initialScore = Data.ScoreForRemovedGem * groupSize;
            var gemGroupScore = initialScore * GetMultiplier(mode, groupSize);
            return (int)gemGroupScore;
        }
        
        /// <summary>
        /// Fire mode overrides the size tiers, whose thresholds are GemGroup.MinSizeBigGemGroup (8)
        /// and MinSizeMidGemGroup (4).
        /// </summary>
        protected virtual float GetMultiplier(CalculationMode mode, int groupSize)
        {
            if(mode == CalculationMode.FireMode){
                return Data.MagicFireMultiplier;
            }
            // Group size tiers: 8 or more is big, 4 to 7 is medium, and anything below 4 is small,
            // including sizes that GemGroup treats as invalid.
            if(groupSize >= GemGroup.MinSizeBigGemGroup){
                return Data.ScoreBigGroupMultiplier;
            }
            if(groupSize >= GemGroup.MinSizeMidGemGroup){
                return Data.ScoreMediumGroupMultiplier;
            }
            
            return Data.ScoreSmallGroupMultiplier;
        }
    }

}
