/*
 * Shows the Facebook login modal by returning the generic show-modal command's Run for
 * LoginToFacebookRoot.
 */
using System.Collections;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.LoginToFacebook {
    public class ShowLoginToFacebookAsyncCommand : AsyncCommand {

        public override IEnumerator Run() {
            return CommandFactory.Get<ShowModalSceneAsyncCommand<LoginToFacebookRoot>>().Run();
        }
    }
}
