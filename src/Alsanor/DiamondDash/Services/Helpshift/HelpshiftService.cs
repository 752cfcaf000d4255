// Stand-in for the game's Helpshift help-desk service over the Helpshift SDK (not here): logs what it is asked; no FAQ opens and nothing is unread.
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Helpshift
{
	public class HelpshiftService : MonoBehaviour, IHelpshiftService
	{
		public void Initialize()
		{
			Debug.Log("[Helpshift stand-in] Initialize");
		}

		public void ShowFAQ(IHelpshiftServiceMetaDataProvider metaData)
		{
			Debug.Log("[Helpshift stand-in] ShowFAQ for user " + (metaData == null ? "" : metaData.GetUserId()));
		}

		public void ShowSingleFAQ(string faqId, IHelpshiftServiceMetaDataProvider metaData)
		{
			Debug.Log("[Helpshift stand-in] ShowSingleFAQ " + faqId + " for user " + (metaData == null ? "" : metaData.GetUserId()));
		}

		public int GetNotificationCount()
		{
			return 0;
		}
	}
}
