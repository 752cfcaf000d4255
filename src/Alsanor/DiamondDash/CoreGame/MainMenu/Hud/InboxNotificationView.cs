/*
 * Shows the inbox badge with the number of pending life requests. The base notification view's
 * polling loop refreshes it. The badge is hidden when there is no inbox data or the data reports
 * no requests.
 */
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud {
    [AddComponentMenu("[Menu]/Hud/InboxNotificationView")]
    public class InboxNotificationView : NotificationView {

        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private ILifeRequestsService _liveLifeRequestsService;

        public override void UpdateView()
        {
            // The null check comes first, so no request count is read before the service has inbox
            // data.
            if (_liveLifeRequestsService.InboxData != null && _liveLifeRequestsService.InboxData.HasRequests())
            {
                NotificationRoot.gameObject.SetActive(true);   
                var amount = _liveLifeRequestsService.InboxData.LifeRequestList.Count;
                // A count above the configured limit shows the capped text "99+" instead of the
                // exact number. A count equal to the limit is still shown exactly.
                if (amount > DdConfiguration.Inbox.MaxNumberInboxNotification)
                {
                    NotificationText.text = "99+";
                }
                else
                {
                    NotificationText.text = amount.ToString();
                }
            }
            else
            {
                NotificationRoot.gameObject.SetActive(false);
            }
        }
    }
}
