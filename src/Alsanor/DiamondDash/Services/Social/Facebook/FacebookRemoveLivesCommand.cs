/*
 * Consumes a list of life requests through the life-requests service, waits for the consume-result
 * signal, then requests an inbox refresh. When the user is not logged in, nothing is consumed and
 * the wait ends at once, but the refresh is still requested.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookRemoveLivesCommand: BaseAsyncCommand
    {
        [Inject]
        private ILifeRequestsService _lifeRequestService;

        [Inject]
        private IFacebookManager _facebookManager;

        private bool _loading;

        public UnityEngine.Coroutine ExecuteAsync (List<LifeRequest> lifeRequests)
        {
            return CoroutineRunner.StartCoroutine(Run(lifeRequests));
        }

        public IEnumerator Run(List<LifeRequest> lifeRequests)
        {
            if (_facebookManager.IsLoggedIn)
            {
                _loading = true;
                // Subscribing before ConsumeLifeRequest catches a result that is signalled during
                // the call.
                _lifeRequestService.ConsumeLifeRequestResultSignal.AddListenerOnce(OnConsumeLife);
                _lifeRequestService.ConsumeLifeRequest(lifeRequests);
            }
            else
            {
                _loading = false;
            }

            yield return new UnityEngine.WaitUntil(() => !_loading);

            // The refresh is started but not awaited, so the command can finish before the inbox
            // updates.
            _lifeRequestService.RefreshInbox();
        }

        /// <summary>
        /// The result's contents are ignored; the callback only ends the wait.
        /// </summary>
        private void OnConsumeLife(LifeRequestsService.ConsumeRequestResult requestResult)
        {
            _loading = false;
        }
    }
}
