/*
 * Scores a diamond group as the per-gem score times the size times SpecialGemMultiplier, rounded
 * to an int with Mathf.RoundToInt. The mode argument is not used.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems
{
    public class DiamondCalculator : BaseCalculator, IScoreCalculator
    {
        public DiamondCalculator ()
        {

        }

        public int Process (int groupSize, CalculationMode mode = CalculationMode.Default)
        {
            return Mathf.RoundToInt (Data.ScoreForRemovedGem * groupSize * Data.SpecialGemMultiplier);
        }
    }

}
