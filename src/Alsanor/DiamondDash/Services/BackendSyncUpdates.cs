using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.Services
{
	/// <summary>
	/// Backend sync updates.
	/// When the player reaches to level that is being set by a condition set at the game feature file,
	/// the backend is being synced to include the corresponding processes.
	/// </summary>
	public class BackendSyncUpdates
	{

		#region Dependency Injection

		[Inject]
		private CommandFactory _commandFactory;
		[Inject] 
		private MainPlayer.IMainPlayer _mainPlayer;
		[Inject] 
		private GameFeatures _gameFeatures;
		
		[Inject]
		private WeeklyTournamentModel _wtModel;
		
		#endregion

		#region Init

		public void Initialize()
		{
			_mainPlayer.LevelUpSignal.AddListener(OnLevelUp);
		}

		#endregion

		/// <summary>
		/// Fires once per level up, with only the features that unlock at that exact level.
		/// </summary>
		void OnLevelUp(int newLevel)
		{
			List<GameFeature> appearedFeatures = _gameFeatures.GetUnlockedFeatures(newLevel);
			
			// The weekly tournament is fetched only when it unlocks at this level and the player
			// meets its other requirements.
			if (appearedFeatures.Contains(GameFeature.WeeklyTournament) && _wtModel.MeetsMinimumRequirements())
			{
				_wtModel.RefreshModelFromBackend();	
			}
		}
	}
}
