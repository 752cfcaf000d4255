/*
 * Generic provider that shows an end-of-tournament screen for one tournament model by running the
 * given command, whenever that model reports its end screen is due. It is mandatory, so it ignores
 * cooldowns and the per-display cap on optional popups.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
	public class EndOfTournamentNotification<TTournamentModel, TShowEoTCommand> : NotificationProvider
		where TTournamentModel : TournamentModel
		where TShowEoTCommand : AsyncCommand, new()
	{
		[Inject]
		private TTournamentModel _tournamentModel;

		[Inject]
		private CommandFactory _commandFactory;

		public override bool IsMandatory => true;
		
		public override string TrackingPopupName
		{
			get
			{
				// The tracking name is chosen by model type; an unlisted type yields an empty
				// string, which makes the queue skip tracking.
				if (typeof(TTournamentModel) == typeof(WeeklyTournamentModel))
					return "wt_eot";
				if(typeof(TTournamentModel) == typeof(TeamBattleModel))
					return "tb_eot";
				if (typeof(TTournamentModel) == typeof(GlobalTournamentModel))
					return "gt_eot";
				
				return string.Empty;
			}
		}

		protected override bool HasNotification() => _tournamentModel.ShouldShowEoT();

		protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
		{
			// Post actions are not used here; the command's own coroutine is the whole popup.
			return _commandFactory.Get<TShowEoTCommand>().Run();
		}
	}
}
