/*
 * Loads and shows the yes/no prompt, then passes the answer to the callback once ShowModal has
 * completed.
 */
using System;
using System.Collections;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Popup
{
	public class ShowPromptPopupAsyncCommand : BaseAsyncCommand
	{
		public void ShowPrompt(Action <bool>action)
		{
			StartCoroutine(Run(action));
		}
		public IEnumerator Run(Action <bool>action)
		{
			var popupCommand = CommandFactory.Get<LoadModalSceneCommand<PromptPopupRoot>>();
			yield return popupCommand.ExecuteAsync(LoadSceneMode.Additive);
			PromptPopupRoot popupRoot = popupCommand.LoadedSceneRoot;
			// The callback still runs, with false, when the prompt scene fails to load, so the
			// caller gets an answer on this path too.
			if (popupRoot == null)
			{
				action(false);
				yield break;
			} 
			popupRoot.Configure();
			yield return popupCommand.ShowModal();
			action(popupRoot.Successful);
		}
	}
}
