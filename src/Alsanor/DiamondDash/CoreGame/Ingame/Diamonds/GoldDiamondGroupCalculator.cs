/*
 * Scores a gold diamond group as its size times the mode multiplier.
 */
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class GoldDiamondGroupCalculator : BaseCalculator, IScoreCalculator
    {
        public int Process(int groupSize, CalculationMode mode = CalculationMode.Default)
        {
            // If the multiplier is fractional, the int cast drops the fraction: size 7 at 1.5
            // gives 10.
            return (int)(groupSize * GetModeMultiplier(mode));
        }
    }
}
