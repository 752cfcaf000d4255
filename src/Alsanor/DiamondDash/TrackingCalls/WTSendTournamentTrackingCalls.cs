using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;

namespace Alsanor.DiamondDash.TrackingCalls
{
	public class WtSendTournamentTrackingCalls : SendTournamentTrackingCalls
	{
		[Inject]
		private WeeklyTournamentModel _model;

		private List<WeeklyTournamentPlayerModel> _sortedPlayers;

		/// <summary>
		/// The sorted list is cached here, so the score getters only see the standings from the
		/// time of Setup.
		/// </summary>
		protected override void Setup()
		{
			_sortedPlayers = _model.GetAllSortedPlayerModels();
		}

		protected override void FillSpecific(Dictionary<string, object> trackingData)
		{
		}

		protected override TournamentMode GetMode()
		{
			return TournamentMode.Weekly;
		}

		protected override TournamentModel GetModel()
		{
			return _model;
		}

		protected override int GetTournamentType()
		{
			return 0; // weekly tournament
		}

		protected override string GetTournamentName()
		{
			return "wt";
		}

		protected override string GetTournamentId()
		{
			// The weekly tournament has no id or category, so the literal "NULL" is sent.
			return "NULL";
		}

		protected override string GetTournamentCategory()
		{
			return "NULL";
		}

		protected override string GetCurrentScore()
		{
			var index = _sortedPlayers.FindIndex(p => p.IsMainPlayer(FacebookManager));

			if(index >= 0 && index < _sortedPlayers.Count)
				return _sortedPlayers[index].BackendPlayerData.WeekHighscore.ToString();

			return "NULL";
		}
		
		protected override string GetScoreDiffUp()
		{
			var index = _sortedPlayers.FindIndex(p => p.IsMainPlayer(FacebookManager));
			
			// If current players position is not in the list (player is registered but out of opponents list)
			// or the first one in the list, return NULL
			if(index <= 0)
				return "NULL";

			// Gap to the player ranked directly above, e.g. 500 above and 420 for the player gives
			// "80".
			return (_sortedPlayers[index - 1].BackendPlayerData.WeekHighscore - _sortedPlayers[index].BackendPlayerData.WeekHighscore).ToString();
		}

		protected override string GetScoreDiffDown()
		{
			var index = _sortedPlayers.FindIndex(p => p.IsMainPlayer(FacebookManager));
			
			// If current players position is not in the list (player is registered but out of opponents list)
			// or last one in the list, return NULL
			if(index < 0 || index >= _sortedPlayers.Count - 1)
				return "NULL";

			return (_sortedPlayers[index].BackendPlayerData.WeekHighscore - _sortedPlayers[index + 1].BackendPlayerData.WeekHighscore).ToString();
		}
	}
}
