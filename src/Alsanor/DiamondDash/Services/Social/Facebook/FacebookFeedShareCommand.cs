/*
 * Posts to the player's Facebook feed when the integration service reports a logged-in state. The
 * coroutine finishes once the share callback has fired.
 */
using Facebook.Unity;
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookFeedShareCommand : BaseAsyncCommand
    {
        [Inject]
        protected IFacebookIntegrationService FacebookIntegrationService;
        /// <summary>
        /// Set only when a share is started, so Run returns at once when the player is not logged
        /// in.
        /// </summary>
        bool _isSendingPost;

        public Coroutine Start()
        {
            // Uses the command's own StartCoroutine rather than CoroutineRunner, which the other
            // commands use.
            return StartCoroutine(Run());
        }

        public IEnumerator Run()
        {
            if (FacebookIntegrationService.LoginState == LoginState.LoggedIn)
            {
                _isSendingPost = true;

                FB.FeedShare(
                    string.Empty,
                    null,
                    "Name",
                    "caption",
                    "Description",
                    new System.Uri("https://assets.game-studio.example/shared/diamond-dash-icon-1532f501030c2d757df05010b5ab54cc.png"),
                    "https://assets.game-studio.example/shared/diamond-dash-icon-1532f501030c2d757df05010b5ab54cc.png",
                    OnShareToFeedComplete);

            }
            yield return new WaitUntil(() => !_isSendingPost);
        }

        void OnShareToFeedComplete(IShareResult result)
        {
            _isSendingPost = false;
            // Errors are only logged. The command exposes no result, so callers cannot tell
            // success from failure.
            if (string.IsNullOrEmpty(result.Error) == false)
            {
                WooDebug.Log("FACEBOOK SERVICE: Failed to retrieve basic Facebook data: " + result.Error);
            }
        }
    }
}
