/*
 * Asks the life-requests service to refresh the inbox and waits for its completion signal, or
 * finishes at once when the user is not logged into Facebook.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookRefreshInboxCommand: BaseAsyncCommand
    {
        [Inject]
        private ILifeRequestsService _lifeRequestService;

        [Inject]
        private IFacebookManager _facebookManager;

        private bool _loading;

        public UnityEngine.Coroutine ExecuteAsync ()
        {
            return CoroutineRunner.StartCoroutine(Run());
        }

        public IEnumerator Run()
        {
            if (_facebookManager.IsLoggedIn)
            {
                _loading = true;
                // The listener is added before RefreshInbox, so a completion signalled during that
                // call is still caught.
                _lifeRequestService.RefreshInboxCompleteSignal.AddListenerOnce(OnInboxRefreshed);
                _lifeRequestService.RefreshInbox();
            }
            else
            {
                _loading = false;
            }

            yield return new UnityEngine.WaitUntil(() => !_loading);

            // Takes the handler off the shared signal once the wait is over.
            _lifeRequestService.RefreshInboxCompleteSignal.RemoveListener(OnInboxRefreshed);
        }

        private void OnInboxRefreshed ()
        {
            _loading = false;
        }
    }
}
