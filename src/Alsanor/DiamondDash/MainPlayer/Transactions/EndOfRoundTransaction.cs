/*
 * Applies a finished round to the player: coins and experience from the round statistics are
 * added, the coin gain is tracked, the per-level round count grows, a level-up is handled if the
 * new experience reaches a higher level, and the score goes to the highscore store for the
 * tournament mode. Team battle and global tournament scores go to their injected models, weekly
 * scores to the player itself.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
	using RegularEvents;
	using Services;
	using Tracking;
	using TrackingCalls;
	using GameResources;
	using Foundation.Injection;
	using UnityEngine;
	using CoreGame.MainMenu.Tournaments.GlobalTournament;
	using CoreGame.MainMenu.Tournaments.TeamBattle.Core;
	using CoreGame.Ingame.Features.Tracking;

	public class EndOfRoundTransaction : MainPlayerModelTransaction
	{
		[Inject] private IRegularEventsModel _eventsModel;
		[Inject] private GlobalTournamentModel _gtModel;
		[Inject] private TeamBattleModel _tbModel;

		private readonly IngameStatisticsModel _ingameStatistics;

		public EndOfRoundTransaction(IngameStatisticsModel ingameStatistics)
		{
			_ingameStatistics = ingameStatistics;
		}

		public override void Execute(MainPlayer mainPlayer)
		{
			Debug.Log(string.Format("Adding {0} coins and {1} xp after playing a round",
				_ingameStatistics.ObtainedCoins, _ingameStatistics.TotalExperience));

			// Add coins won during round:
			mainPlayer.CoinsData.Add(_ingameStatistics.ObtainedCoins);

			// Update experience won:
			mainPlayer.SetExperience(mainPlayer.Experience + _ingameStatistics.TotalExperience);

			// Tracking coins increase
			TrackingCalls.TrackResourceIncrease("eor", "coins", ResourceType.Coins, _ingameStatistics.ObtainedCoins, 
				Alsanor.Tracking.Tracking.roundTracker.PersistentRoundData.data.roundId);
			// Incremented before HandleLeveling, so a round that levels up ends with the count at
			// 0, because MainPlayer's LevelUpSignal listener resets it.
			mainPlayer.RoundsPlayedThisLevel += 1;

			HandleLeveling(mainPlayer);

			UpdateScore(mainPlayer);
		}

		private void HandleLeveling(MainPlayer mainPlayer)
		{
			int originalLevel = mainPlayer.Level;
			var newLevel = ExperienceCalculator.GetLevelForXp(mainPlayer.Experience);

			// Levels only ever rise here; a jump from 4 to 6 pays GoldCalculator's gold for the
			// whole span, dispatches LevelChangedSignal (4, 6) through SetLevel and then a single
			// LevelUpSignal(6).
			if (newLevel > originalLevel)
			{
				int goldWon = GoldCalculator.CalculateGoldWon(originalLevel, newLevel);
				mainPlayer.GoldData.Add(goldWon);

				mainPlayer.SetLevel(newLevel);
				mainPlayer.LevelUpSignal.Dispatch(newLevel);

				// Tracking gold increase:
				TrackingCalls.TrackResourceIncrease("eor", "level_up", ResourceType.Gold, goldWon, 
					Alsanor.Tracking.Tracking.roundTracker.PersistentRoundData.data.roundId);
			}
		}

		private void UpdateScore(MainPlayer mainPlayer)
		{
			// Only weekly mode updates the player's own week and all-time highscores, each only
			// when strictly beaten; modes not listed change no score.
			switch (_ingameStatistics.GameConfigurationModel.TournamentMode)
			{
				case TournamentMode.Weekly:
					int scoreWithLevelBonus = _ingameStatistics.ScoreWithLevelBonus;

					if (mainPlayer.WeekHighscore < scoreWithLevelBonus)
					{
						mainPlayer.SetWeekHighscore(scoreWithLevelBonus);
					}

					if (mainPlayer.AllTimeHighscore < scoreWithLevelBonus)
					{
						mainPlayer.SetAllTimeHighscore(scoreWithLevelBonus);
					}
					break;
				case TournamentMode.TeamBattle:
					// Leveling
					_tbModel.LevelUpCharmsAfterEoR(_ingameStatistics);

					// Set highscores
					_tbModel.SetHighscoreIfImproved(_ingameStatistics);

					break;
				case TournamentMode.GlobalTournament:
					_gtModel.SetHighscoreIfImproved(_ingameStatistics.ScoreWithLevelBonus);
					break;
			}
		}
	}
}
