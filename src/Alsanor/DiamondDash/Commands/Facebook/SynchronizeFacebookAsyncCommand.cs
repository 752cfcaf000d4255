/*
 * Waits for the main user data to load from Facebook, then starts the profile picture and inbox
 * loads without waiting for them.
 */
using System.Collections;

namespace Alsanor.DiamondDash.Commands.Facebook
{
    public class SynchronizeFacebookAsyncCommand : Foundation.Commands.AsyncCommand
    {
        [Foundation.Injection.Inject] private Services.Social.Facebook.IFacebookManager _facebookManager;

        public override IEnumerator Run()
        {
            yield return _facebookManager.LoadMainUserData();
            _facebookManager.LoadProfilePictures();
            _facebookManager.LoadInbox();
        }
    }
}
