/*
 * Asks the backend whether the player is a paying user and stores that flag and the last
 * transaction timestamp in the main player through a transaction. On error it logs a warning with
 * the backend's error description and leaves the player unchanged. SynchronizeBackendAsyncCommand
 * starts it without waiting.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;

namespace Alsanor.DiamondDash.Commands
{
	public class UpdateIsPayingUserAsyncCommand : AsyncCommand
	{
		[Inject] private IMainPlayer _mainPlayer;
		[Inject] private IBackend _backend;

		public override IEnumerator Run()
		{
			PayingUserCall isPayingUserCall = new PayingUserCall();
			yield return _backend.Request(isPayingUserCall);

			if (isPayingUserCall.IsError)
			{
                Debug.LogWarning("Error calling /transaction/paying_user: " + isPayingUserCall.Response.ErrorDescription);
				yield break;
			}

			PayingUserCall.PayingUserResponse response = isPayingUserCall.ParseResponse();

			// The player is changed only through this transaction, never by setting fields
			// directly.
			UpdatePayingUserTransaction updatePayingUserTransaction = new UpdatePayingUserTransaction(response.IsPayingUser, response.LastTransactionTimestamp);
			_mainPlayer.ExecuteTransaction(updatePayingUserTransaction);
		}
	}
}
