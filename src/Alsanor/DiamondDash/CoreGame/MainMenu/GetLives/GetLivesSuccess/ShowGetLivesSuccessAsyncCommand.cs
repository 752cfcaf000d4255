/*
 * Shows the get-lives success modal by handing Run over to the generic show-modal command for
 * GetLivesSuccessRoot.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.GetLives.GetLivesSuccess {
    public class ShowGetLivesSuccessAsyncCommand : AsyncCommand {
        public override IEnumerator Run() {
            // Returns that command's enumerator rather than starting it, so whoever iterates this
            // Run drives the load and show.
            return CommandFactory.Get<ShowModalSceneAsyncCommand<GetLivesSuccessRoot>>().Run();
        }
    }
}
