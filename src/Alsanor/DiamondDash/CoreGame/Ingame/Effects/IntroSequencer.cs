/*
 * Plays the round intro before play starts. It does nothing when the FastFlow cheat is on. Weekly
 * and global tournaments get a ready-go sequence centred on the board. Every other mode gets the
 * team battle intro with both team scores, visible only while it runs.
 */
using System.Collections;
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
	public class IntroSequencer : Controller
	{
		static readonly AssetProxy<ReadyGoIntroView> _readyGoSequence = PrefabLoader.LoadLater<ReadyGoIntroView>("IntroTexts");

		[Inject] Round _round;
		[Inject] BoardView _boardView;
		[Inject] TeamBattleIntro _teamBattleIntro;
		[Inject] LevelConfigModel _config;

		public IEnumerator Run()
		{
			if (Cheats.Cheating.IsEnabled(Cheats.Cheating.Cheat.FastFlow))
			{
				yield break;
			}

			// Hidden first so the team battle intro appears only in its own branch.
			_teamBattleIntro.SetActive(false);
			if(_config.MetagameConfiguration.TournamentMode == TournamentMode.Weekly ||
				_config.MetagameConfiguration.TournamentMode == TournamentMode.GlobalTournament )
			{
				yield return RunReadyGo();
			}
			else
			{
				_teamBattleIntro.SetActive(true);
				yield return RunTeamBattleIntro();
				_teamBattleIntro.SetActive(false);
			}
		}

		IEnumerator RunReadyGo()
		{
			// Centre of cells 0..size-1, scaled by the board. Example: 8x10 level at scale 0.5
			// gives x = (4 - 0.5) * 0.5 = 1.75 and y = (5 - 0.5) * 0.5 = 2.25. The view is
			// destroyed once its sequence ends.
			var sequence = PrefabLoader.Create(_readyGoSequence.asset, _boardView, new UnityEngine.Vector3((_round.currentLevel.size.x * 0.5f - 0.5f) * _boardView.gameObject.transform.localScale.x, (_round.currentLevel.size.y * 0.5f - 0.5f) * _boardView.gameObject.transform.localScale.y));
			yield return sequence.StartSequence();
			UnityEngine.Object.Destroy(sequence.gameObject);
		}

		IEnumerator RunTeamBattleIntro()
		{
			return _teamBattleIntro.Run(_config.MetagameConfiguration.TeamBattleBlueTeamScore,_config.MetagameConfiguration.TeamBattleRedTeamScore);
		}
	}
}
