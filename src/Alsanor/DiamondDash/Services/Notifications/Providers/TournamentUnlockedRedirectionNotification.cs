/*
 * Notification provider that, after a level-up, sends the player to the Team Battle or Global
 * Tournament screen when that feature is the one unlocked at the new level. Initialize subscribes
 * to the player's level-up signal, and the listener sets a flag. HasNotification reads that flag
 * and the feature unlocked at the current level. RunNotificationInternal clears the flag and adds
 * the redirect to the caller's post-action list instead of running it. Initialize must run before
 * a level-up, or the flag is never set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
	public class TournamentUnlockedRedirectionNotification : NotificationProvider
	{
		[Inject] private IMainPlayer _mainPlayer;
		[Inject] private CommandFactory _commandFactory;
		[Inject] private GameFeatures _gameFeatures;
		[Inject] private GlobalTournamentModel _gtModel;
		[Inject] private TeamBattleModel _tbModel;

		/// <summary>
		/// Set by OnLevelUp and cleared each time the notification runs, so one level-up leads to
		/// at most one run.
		/// </summary>
		private bool _levelUpHappened;

		private static readonly HashSet<GameFeature> FeaturesWithRedirections = new HashSet<GameFeature>
		{
			GameFeature.TeamBattle,
			GameFeature.GlobalTournament,
		};
		
		public override bool IsMandatory
		{
			get { return true; }
		}

		public override string TrackingPopupName
		{
			get { return string.Empty; }
		}

		public override void Initialize()
		{
			_mainPlayer.LevelUpSignal.AddListener(OnLevelUp);
		}
		
		protected override bool HasNotification()
		{
			if(!_levelUpHappened)
				return false;
			
			var unlockedFeature = _gameFeatures.GetNotificableUnlockedFeature(_mainPlayer.Level);
			
			if(unlockedFeature == null)
				return false;
			
			return FeaturesWithRedirections.Contains(unlockedFeature.Value);
		}

		protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
		{
			_levelUpHappened = false;
			
			var notificableUnlockedFeature = _gameFeatures.GetNotificableUnlockedFeature(_mainPlayer.Level);

			if(notificableUnlockedFeature == null)
				return null;
			
			// A redirect is added only when the matching tournament model meets its minimum
			// requirements. Otherwise the flag is still cleared and nothing is added. Null is
			// returned in every case because the work is done by the post action.
			if (notificableUnlockedFeature == GameFeature.TeamBattle && _tbModel.MeetsMinimumRequirements())
			{
				postActionsToRun.Add(_commandFactory.Get<RedirectTournamentAsyncCommand>().Run(TournamentMode.TeamBattle));
			}
			else if (notificableUnlockedFeature == GameFeature.GlobalTournament && _gtModel.MeetsMinimumRequirements())
			{
				postActionsToRun.Add(_commandFactory.Get<RedirectTournamentAsyncCommand>().Run(TournamentMode.GlobalTournament));
			}
			
			return null;
		}

		private void OnLevelUp(Int32 newLevel)
		{
			_levelUpHappened = true;
		}
	}
}
