/*
 * Notification provider that shows the Team Battle unlocked screen when Team Battle was unlocked
 * at the current level and the Team Battle model still wants that screen shown. Running it hands
 * back the show command's enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Unlocked;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
	public class TeamBattleUnlockedNotification : NotificationProvider
	{
		[Inject] private TeamBattleModel _tbModel;
		[Inject] private CommandFactory _commandFactory;
		[Inject] private GameFeatures _gameFeatures;
		
		public override bool IsMandatory
		{
			get { return true; }
		}

		public override string TrackingPopupName
		{
			get { return string.Empty; }
		}
		
		protected override bool HasNotification()
		{
			return _gameFeatures.IsUnlockedThisLevel(MainPlayer.GameFeature.TeamBattle) && _tbModel.ShouldShowUnlockedScreen();
		}

		/// <summary>
		/// The caller runs the returned command enumerator directly, and nothing is added to
		/// postActionsToRun.
		/// </summary>
		protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
		{
			return _commandFactory.Get<ShowTbUnlockedAsyncCommand>().Run();
		}
	}
}
