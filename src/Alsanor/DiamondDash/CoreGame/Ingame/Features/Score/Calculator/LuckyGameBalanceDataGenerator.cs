/*
 * Takes the default balance values and changes the falling-in range and some multipliers for each
 * platform.
 */
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator
{
	public class LuckyGameBalanceDataGenerator : DefaultBalanceDataGenerator
	{
		private readonly bool _hasSortBoost;

		/// <summary>
		/// The sort-boost flag is stored for Process.
		/// </summary>
		public LuckyGameBalanceDataGenerator(bool hasSortBoost)
		{
			_hasSortBoost = hasSortBoost;
		}

		public override BalanceData Process()
		{
			BalanceData balance = base.Process();

			// This range applies on every platform and replaces the default range of 0 to 5.
			balance.MinNumberOfBigGroupsFallingIn = 6;
			balance.MaxNumberOfBigGroupsFallingIn = 10;

			// The final results are: WebGL gets a magic fire multiplier of 4; landscape gets 3.5;
			// every other format gets medium 3 and big 4.5.
			if (ScreenFormatDetectionHelper.IsWebGL())
			{
				balance.MagicFireMultiplier = 4f;
				if (_hasSortBoost)
				{
					balance.MagicFireMultiplier = 4f;
				}
				else
				{
					balance.MagicFireMultiplier = 4f;
				}
			}
			else if (ScreenFormatDetectionHelper.IsLandscape())
			{
				balance.MagicFireMultiplier = 3.25f;
				if (_hasSortBoost)
				{
					balance.MagicFireMultiplier = 3.5f;
				}
				else
				{
					balance.MagicFireMultiplier = 3.5f;
				}
			}
			else
			{
				balance.ScoreMediumGroupMultiplier = 3f;
				balance.ScoreBigGroupMultiplier = 4.5f;

				if (_hasSortBoost)
				{
					balance.ScoreMediumGroupMultiplier = 3f;
					balance.ScoreBigGroupMultiplier = 4.5f;
				}
				else
				{
					balance.ScoreMediumGroupMultiplier = 3f;
					balance.ScoreBigGroupMultiplier = 4.5f;
				}
			}

			return balance;
		}
	}
}
