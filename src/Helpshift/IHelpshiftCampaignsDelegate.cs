/*
 * Defines a callback that receives the unread campaign message count as an int.
 */
using UnityEngine;

namespace Helpshift {
	public interface IHelpshiftCampaignsDelegate {
		void didReceiveUnreadMessagesCount(int count);
	}
}
