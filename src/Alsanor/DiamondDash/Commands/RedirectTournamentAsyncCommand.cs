/*
 * Shows the given tournament mode on the home scene root, then yields one frame before finishing.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.Commands
{
    public class RedirectTournamentAsyncCommand : BaseAsyncCommand
    {
        public IEnumerator Run(TournamentMode tournamentMode)
        {
            var root = SceneRoot.GetInstance<NewHomeRoot>();
            root.ShowTournament(tournamentMode);
            yield return null;
        }
    }
}
