/*
 * Plays the team battle charm upgrade animations only when ShouldAnimate says they should run,
 * dismissing the splash screen first and waiting for the animations to finish.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class TeamBattleCharmUpgradeNotification : AsyncCommand
    {
        [Inject] private TeamBattleCharmUpgradeAnimations _tbCharmUpgradeAnimations;

        public override IEnumerator Run()
        {
            if (!_tbCharmUpgradeAnimations.ShouldAnimate())
            {
                yield break;
            }

            SplashScreen.Dismiss();

            yield return _tbCharmUpgradeAnimations.TriggerAnimations();
        }
    }
}
