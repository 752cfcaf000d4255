/*
 * Defines a callback that receives the message identifier of a clicked inbox push notification.
 */
using UnityEngine;

namespace Helpshift {
	public interface IHelpshiftInboxPushNotificationDelegate {
		void OnInboxMessagePushNotificationClicked(string messageIdentifier);
	}
}
