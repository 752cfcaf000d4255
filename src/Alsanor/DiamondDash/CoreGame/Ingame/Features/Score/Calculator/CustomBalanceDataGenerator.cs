/*
 * Builds balance data from the provider's score balancing setup.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator
{
	public class CustomBalanceDataGenerator : IBalanceDataGenerator
	{
		private GameConfigurationProvider _provider;

		public CustomBalanceDataGenerator(GameConfigurationProvider provider)
		{
			_provider = provider;
		}


		public BalanceData Process()
		{
			// Get balancing from provider
			return new BalanceData
			{
				ScoreForRemovedGem = _provider.ScoreSetup.ScoreBalancing.ScoreForRemovedGem,
				ScoreBigGroupMultiplier = _provider.ScoreSetup.ScoreBalancing.ScoreBigGroupMultiplier,
				ScoreMediumGroupMultiplier = _provider.ScoreSetup.ScoreBalancing.ScoreMediumGroupMultiplier,
				ScoreSmallGroupMultiplier = _provider.ScoreSetup.ScoreBalancing.ScoreSmallGroupMultiplier,
				MagicFireMultiplier = _provider.ScoreSetup.ScoreBalancing.ScoreMagicFireMultiplier,
				BoostBombMultiplier = _provider.ScoreSetup.ScoreBalancing.ScoreBoostBombMultiplier
			};
		}
	}
}
