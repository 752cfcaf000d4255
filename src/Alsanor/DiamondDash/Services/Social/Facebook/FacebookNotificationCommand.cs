/*
 * Posts a notification through the Facebook Graph API for the logged-in user and lets the caller
 * wait until the API answers. Run sets a busy flag, sends the request, and yields until the
 * response callback clears the flag. When the user is not logged in, nothing is sent and the wait
 * ends at once, because the flag is still false.
 */
using System.Collections;
using Facebook.Unity;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookNotificationCommand : BaseAsyncCommand
    {
        [Inject]
        protected IFacebookIntegrationService FacebookIntegrationService;

        [Inject]
        protected IImageCacheService _imageCacheService;

        private bool _isSendingNotification;

        private const string QUERY = "/me/notifications";

        public Coroutine Start()
        {
            return StartCoroutine(Run());
        }

        public IEnumerator Run()
        {
            if (FacebookIntegrationService.LoginState == LoginState.LoggedIn)
            {
                _isSendingNotification = true;

                // The access token and a fixed template value are passed in the query string
                // appended to "/me/notifications".
                string accessTokenAddon = "?access_token=" + FacebookIntegrationService.AccessTokenString + "&template=HAllloooo";

                FB.API(
                    QUERY + accessTokenAddon,
                    HttpMethod.POST,
                    result => OnNotificationSendComplete(result)
                );
            }

            yield return new WaitUntil(() => !_isSendingNotification);
        }

        /// <summary>
        /// Clears the flag first, so the waiting coroutine resumes even when the request failed. An
        /// error is only logged.
        /// </summary>
        private void OnNotificationSendComplete(IGraphResult result)
        {
            _isSendingNotification = false;

            if (!string.IsNullOrEmpty(result.Error))
            {
                WooDebug.Log("FACEBOOK SERVICE: Failed to retrieve basic Facebook data: " + result.Error);
            }
        }
    }
}
