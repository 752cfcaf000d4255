using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.GoldDust;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Xunit;

namespace Tests
{
	public class IngameTests : PlayerTest
	{
		// The portrait set of DefaultBalanceDataGenerator.
		private static readonly BalanceData Portrait = new BalanceData
		{
			ScoreForRemovedGem = 120, ScoreBigGroupMultiplier = 4f, ScoreMediumGroupMultiplier = 2f, ScoreSmallGroupMultiplier = 1f,
			BoostBombMultiplier = 10, MagicFireMultiplier = 3.5f, SpecialGemMultiplier = 9f, GoldDustMultiplier = 0.65f, FrenzyCoinMultiplier = 2f,
		};

		// As ScoreSystem.CreateCalculator hands the round's balance data to a new calculator.
		private static IScoreCalculator Calculator<T>(BalanceData data) where T : IScoreCalculator, new()
		{
			IScoreCalculator calculator = new T();
			calculator.ApplyBalanceData(data);
			return calculator;
		}

		[Fact]
		public void GemGroupScoreFollowsTheSizeTiersAndFireModeOverridesThem()
		{
			var gems = Calculator<BaseGemGroupCalculator>(Portrait);
			Assert.Equal(360, gems.Process(3));   // small: 120 * 3 * 1
			Assert.Equal(960, gems.Process(4));   // medium from GemSystem.MinSizeMidGemGroup
			Assert.Equal(1680, gems.Process(7));
			Assert.Equal(3840, gems.Process(8));  // big from GemSystem.MinSizeBigGemGroup
			Assert.Equal(1260, gems.Process(3, CalculationMode.FireMode));
			Assert.Equal(3360, gems.Process(8, CalculationMode.FireMode)); // fire replaces the big tier
		}

		[Fact]
		public void DiamondsToGoldMissionBalanceScoresNoGems()
		{
			var gems = Calculator<BaseGemGroupCalculator>(new MissionDiamondsToGoldDataGenerator().Process());
			Assert.Equal(0, gems.Process(8));
			Assert.Equal(0, gems.Process(8, CalculationMode.FireMode));
		}

		[Fact]
		public void ModeCalculatorsRoundAsTheirRulesSay()
		{
			Assert.Equal(1080, Calculator<DiamondCalculator>(Portrait).Process(1));
			Assert.Equal(38, Calculator<DiamondCalculator>(new BalanceData { ScoreForRemovedGem = 10, SpecialGemMultiplier = 1.25f }).Process(3));
			Assert.Equal(7, Calculator<FrenzyCoinGemGroupCalculator>(new BalanceData { FrenzyCoinMultiplier = 2.3f }).Process(3)); // up
			Assert.Equal(0, Calculator<GoldDustGemGroupCalculator>(new BalanceData { GoldDustMultiplier = 0.45f }).Process(1)); // nearest
			Assert.Equal(7, Calculator<GoldDiamondGroupCalculator>(Portrait).Process(7));
			GoldDustGemGroupCalculator.ConvertScoreToGoldDustScore(250, out float rest, out int dust);
			Assert.Equal(2, dust);
			Assert.Equal(0.5f, rest, 3);
		}
	}
}
