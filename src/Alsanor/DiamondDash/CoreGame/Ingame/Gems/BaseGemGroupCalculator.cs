using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems
{
    public class BaseGemGroupCalculator : BaseCalculator, IScoreCalculator
    {
        public BaseGemGroupCalculator()
        {
            
        }
        
        /// <summary>
        /// Score equals gem score times size times the multiplier, truncated toward zero. With 10
        /// per gem, 5 gems and a medium multiplier of 1.5, that is 10 * 5 * 1.5 = 75.
        /// </summary>
        public int Process(int groupSize, CalculationMode mode = CalculationMode.Default)
        {
            var initialScore = Data.ScoreForRemovedGem * groupSize;
            var gemGroupScore = initialScore * GetMultiplier(mode, groupSize);
            return (int)gemGroupScore;
        }
        
        /// <summary>
        /// Fire mode overrides the size tiers. The thresholds 8 and 4 match
        /// GemGroup.MinSizeBigGemGroup and MinSizeMidGemGroup but are written out here, so both
        /// must change together.
        /// </summary>
        protected virtual float GetMultiplier(CalculationMode mode, int groupSize)
        {
            if(mode == CalculationMode.FireMode){
                return Data.MagicFireMultiplier;
            }
            if(groupSize >= 8){
                return Data.ScoreBigGroupMultiplier;
            }
            if(groupSize >= 4){
                return Data.ScoreMediumGroupMultiplier;
            }
            
            return Data.ScoreSmallGroupMultiplier;
        }
    }

}
