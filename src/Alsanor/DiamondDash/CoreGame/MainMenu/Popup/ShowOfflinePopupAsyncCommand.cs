/*
 * Shows the no-connection popup by passing its localized label and the ErrorConnection type to
 * ShowPopupAsyncCommand; callers can yield on the returned coroutine.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Popup
{
	public class ShowOfflinePopupAsyncCommand : BaseAsyncCommand
	{
		public Coroutine ExecuteAsync()
		{
			return CommandFactory.Get<ShowPopupAsyncCommand>().ExecuteAsync(L.Format("Label_NoInternetConnection"), PopupType.ErrorConnection);
		}
	}
}
