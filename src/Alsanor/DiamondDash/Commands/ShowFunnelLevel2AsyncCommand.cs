/*
 * Runs the end-of-round notification and then shows the level-up sequence for level 2, waiting for
 * the first to finish before starting the second.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.Progression;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Notifications.Providers;

namespace Alsanor.DiamondDash.Commands
{
	public class ShowFunnelLevel2AsyncCommand : AsyncCommand
	{
		[Inject] private IMainPlayer _mainPlayer;
		[Inject] private IPendingNotifications _pendingNotifications;

		public override IEnumerator Run()
		{
			yield return CommandFactory.Get<EoRNotification>().Run();
			yield return CommandFactory.Get<ShowLevelUpAsyncCommand>().Run(2);
		}
	}
}
