/*
 * Shows the generic error popup by passing the localized error label and the ErrorCrying type to
 * ShowPopupAsyncCommand; callers can yield on the returned coroutine.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Popup
{
	public class ShowErrorPopupAsyncCommand : BaseAsyncCommand
	{
		public Coroutine ExecuteAsync()
		{
			return CommandFactory.Get<ShowPopupAsyncCommand>().ExecuteAsync(L.Format("error_label"), PopupType.ErrorCrying);
		}
	}
}
