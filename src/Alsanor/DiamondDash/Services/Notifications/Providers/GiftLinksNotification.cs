/*
 * Claims a pending Facebook gift link as a notification step. The provider reports a notification
 * whenever the Facebook manager says a gift link is held. Running it fetches a claim command from
 * the command factory, yields until that claim's coroutine finishes, and then clears the stored
 * link.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Commands;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class GiftLinksNotification : NotificationProvider
    {
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IFacebookManager _facebookManager;

        public GiftLinksNotification()
        {}

        public override bool IsMandatory => true;

        public override string TrackingPopupName => string.Empty;

        protected override bool HasNotification()
        {
            return _facebookManager.HasGiftLink;
        }

        /// <summary>
        /// The post-action list is not used; nothing is queued after the claim.
        /// </summary>
        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            var giftClaimCmd = _commandFactory.Get<ClaimFacebookGiftLinkAsyncCommand>();
            yield return giftClaimCmd.ClaimFacebookGiftLink(_facebookManager.GiftLink,TimeoutBehaviourType.DiscardFromQueue);
            // The link is cleared only after the claim has been yielded on, even if the claim
            // timed out.
            _facebookManager.GiftLink = null;
        }
    }
}
