/*
 * Chooses a fixed set of score balance values based on the platform and screen format.
 */
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator
{
	public class DefaultBalanceDataGenerator : IBalanceDataGenerator
	{
		public virtual BalanceData Process()
		{
			// WebGL is checked first, so it wins even when the screen is also landscape.
			if (ScreenFormatDetectionHelper.IsWebGL())
			{
				// Every branch uses 120 per removed gem, a big-group multiplier of 4, a
				// small-group multiplier of 1, and 0 to 5 big groups falling in.
				return new BalanceData
				{
					ScoreForRemovedGem = 120,
					ScoreBigGroupMultiplier = 4f,
					ScoreMediumGroupMultiplier = 3.25f,
					ScoreSmallGroupMultiplier = 1f,
					BoostBombMultiplier = 9,
					MagicFireMultiplier = 4.25f,
					SpecialGemMultiplier = 7f,
					GoldDustMultiplier = 0.85f,
					FrenzyCoinMultiplier = 2.3f,					MinNumberOfBigGroupsFallingIn = 0,
					MaxNumberOfBigGroupsFallingIn = 5,
				};
			}
			else if (ScreenFormatDetectionHelper.IsLandscape())
			{
				return new BalanceData
				{
					ScoreForRemovedGem = 120,
					ScoreBigGroupMultiplier = 4f,
					ScoreMediumGroupMultiplier = 2.75f,
					ScoreSmallGroupMultiplier = 1f,
					BoostBombMultiplier = 9,
					MagicFireMultiplier = 3.5f,
					SpecialGemMultiplier = 7f,
					GoldDustMultiplier = 0.55f,
					FrenzyCoinMultiplier = 2.3f,					MinNumberOfBigGroupsFallingIn = 0,
					MaxNumberOfBigGroupsFallingIn = 5,
				};
			}
			else
			{
				// The values for every other format: a lower medium multiplier, and higher bomb
				// and special-gem multipliers than the other two branches.
				return new BalanceData
				{
					ScoreForRemovedGem = 120,
					ScoreBigGroupMultiplier = 4f,
					ScoreMediumGroupMultiplier = 2f,
					ScoreSmallGroupMultiplier = 1f,
					BoostBombMultiplier = 10,
					MagicFireMultiplier = 3.5f,
					SpecialGemMultiplier = 9f,
					GoldDustMultiplier = 0.65f,
					FrenzyCoinMultiplier = 2f,					MinNumberOfBigGroupsFallingIn = 0,
					MaxNumberOfBigGroupsFallingIn = 5,
				};
			}

		}
	}
}
