/*
 * Loads the PopupRoot scene additively, configures it with the body text and popup type, then
 * waits on ShowModal. The coroutine is returned so callers can yield until the run finishes.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Popup
{
	public class ShowPopupAsyncCommand : BaseAsyncCommand
	{
		public Coroutine ExecuteAsync(string bodyText,PopupType popupType)
		{
			return StartCoroutine(Run(bodyText,popupType));
		}

		public IEnumerator Run(string bodyText, PopupType popupType)
		{
			var popupCommand = CommandFactory.Get<LoadModalSceneCommand<PopupRoot>>();
			yield return popupCommand.ExecuteAsync(LoadSceneMode.Additive);
			PopupRoot popupRoot = popupCommand.LoadedSceneRoot;
			// A failed load ends the run without showing anything.
			if (popupRoot == null) yield break;
			popupRoot.Configure(bodyText, popupType);
			yield return popupCommand.ShowModal();
		}
	}
}
