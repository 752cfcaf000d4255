/*
 * Converts group sizes and raw points into gold dust units.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.GoldDust
{
	public class GoldDustGemGroupCalculator : BaseCalculator, IScoreCalculator
	{
		public int Process(int groupSize, CalculationMode mode = CalculationMode.Default)
		{
			// Example: 5 gems × 0.65 = 3.25, which rounds to 3.
			return Mathf.RoundToInt(groupSize * Data.GoldDustMultiplier);
		}

		public static void ConvertScoreToGoldDustScore(int score, out float decimalGoldDustScore, out int intGoldDustScore)
		{
			// Example: a score of 250 gives 2.5, so the whole part is 2 and the fraction is 0.5.
			var goldDustScore = (score * 0.01f); // 100 Points = 1 GoldDust
			intGoldDustScore = Mathf.FloorToInt(goldDustScore);
			decimalGoldDustScore = goldDustScore - intGoldDustScore;

		}
	}
}
