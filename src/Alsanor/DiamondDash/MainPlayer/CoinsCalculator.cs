/*
 * Turns a score into a coin reward from the score's share of the average score (never divided by
 * less than 100000), using a three-band linear curve and rounding to a number ending in 5 or 0.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer
{
	public static class CoinsCalculator
	{
		public static int CalculateCoins(int score, int averageScore)
		{
			float calculatedCoins;

			float percentageOfScore = (float)score / Mathf.Max(100000, averageScore);
			if (percentageOfScore <= 0.33)
			{
				calculatedCoins = Mathf.Max(20, (percentageOfScore * 70) + 5);
			}
			else if (percentageOfScore <= 0.8)
			{
				calculatedCoins = ((2.08f * percentageOfScore) - 0.645f) * 60f + 35;
			}
			else
			{
				calculatedCoins = Mathf.Min(140, ((2.04f * percentageOfScore) - 1.65f) * 30f + 95);
			}

			// Rounds to the nearest multiple of 5 and then adds 5: 58.7 gives 55, and its
			// remainder 8.7 > 7.5 adds 10, for 65. The 20 floor yields 25 and the 140 cap yields
			// 145.
			int roundCoins = ((Mathf.FloorToInt(calculatedCoins / 10f) * 10) + 5);
			if ((calculatedCoins % 10f) > 7.5f)
			{
				roundCoins += 10;
			}
			else if ((calculatedCoins % 10f) > 2.5f)
			{
				roundCoins += 5;
			}

			return roundCoins;
		}
	}
}
