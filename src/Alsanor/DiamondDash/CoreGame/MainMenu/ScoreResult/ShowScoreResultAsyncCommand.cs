/*
 * Loads the score result modal scene additively, configures its root from the game statistics and
 * waits until the modal has been shown. The tournament mode decides between the common and the
 * team battle setup. Both load ScoreResultCommonRoot and differ only in the flag and the extra
 * bonus passed to Configure. If no scene root comes back, the coroutine ends without showing
 * anything.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult
{
	using System.Collections;
	using Tournaments.TeamBattle.Core;
	using Foundation.Injection;
	using Foundation.Commands;
	using Foundation.SceneRoot;
	using Ingame.Features.Tracking;
	using MainPlayer;
	using UnityEngine;

	public class ShowScoreResultAsyncCommand : BaseAsyncCommand
	{
		#region Inject

		[Inject] private IMainPlayer _mainPlayer;
		[Inject] private TeamBattleModel _tbModel;

		#endregion Inject

		/// <summary>
		/// Returns the coroutine so callers can yield on it until the modal is shown.
		/// </summary>
		public Coroutine ExecuteAsync(IngameStatisticsModel gameStatistics)
		{
			return StartCoroutine(Run(gameStatistics));
		}

		public IEnumerator Run(IngameStatisticsModel gameStatistics)
		{


			var scoreResultScreenType = InferScoreResultScreenType(gameStatistics.GameConfigurationModel.TournamentMode);
			switch (scoreResultScreenType)
			{
				case ScoreResultScreenType.Common:
					{
						var scoreResultCommand = CommandFactory.Get<LoadModalSceneCommand<ScoreResultCommonRoot>>();
						yield return scoreResultCommand.ExecuteAsync(UnityEngine.SceneManagement.LoadSceneMode.Additive);
						// A null root means there is nothing to configure or show, so the
						// coroutine stops here.
						if (scoreResultCommand.LoadedSceneRoot == null)
						{
							yield break;
						}
						scoreResultCommand.LoadedSceneRoot.Configure(gameStatistics, false);
						yield return scoreResultCommand.ShowModal();
					}
					break;

				case ScoreResultScreenType.TeamBattle:
					{
						var scoreResultCommand = CommandFactory.Get<LoadModalSceneCommand<ScoreResultCommonRoot>>();
						yield return scoreResultCommand.ExecuteAsync(UnityEngine.SceneManagement.LoadSceneMode.Additive);
						if (scoreResultCommand.LoadedSceneRoot == null)
						{
							yield break;
						}
						// Converts the fractional bonus to a whole percentage: 0.25 becomes 25 and
						// 0.126 becomes 13.
						var tbMainPlayerCharmAndTeamBonus = Mathf.RoundToInt(_tbModel.GetMainPlayerCharmAndTeamBonus() * 100);
						scoreResultCommand.LoadedSceneRoot.Configure(gameStatistics, true, tbMainPlayerCharmAndTeamBonus);

						yield return scoreResultCommand.ShowModal();
					}
					break;

				default:
					yield break;
			}
		}

		private ScoreResultScreenType InferScoreResultScreenType(TournamentMode tournamentMode)
		{
			// Every tournament mode other than TeamBattle maps to the common screen, so this
			// method never leads to the default branch in Run.
			return (tournamentMode == TournamentMode.TeamBattle) ? ScoreResultScreenType.TeamBattle : ScoreResultScreenType.Common;
		}
	}
}
