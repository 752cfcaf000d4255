/*
 * Takes the default balance values and raises the group multipliers for each platform.
 */
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator
{
	public class HoleBoostBalanceDataGenerator : DefaultBalanceDataGenerator
	{
		public override BalanceData Process()
		{
			BalanceData balance = base.Process();

			if (ScreenFormatDetectionHelper.IsWebGL())
			{
				// The WebGL branch keeps the default magic fire multiplier of 4.25.
				balance.ScoreBigGroupMultiplier = 5.25f;
				balance.ScoreMediumGroupMultiplier = 3f;
			}
			else if (ScreenFormatDetectionHelper.IsLandscape())
			{
				balance.ScoreBigGroupMultiplier = 5f;
				balance.ScoreMediumGroupMultiplier = 3.25f;
				balance.MagicFireMultiplier = 3.5f;
			}
			else
			{
				balance.ScoreBigGroupMultiplier = 5.25f;
				balance.ScoreMediumGroupMultiplier = 3.5f;
				// In this format the magic fire multiplier goes from 3.5 to 4.25.
				balance.MagicFireMultiplier = 4.25f;
			}

			return balance;
		}
	}
}
