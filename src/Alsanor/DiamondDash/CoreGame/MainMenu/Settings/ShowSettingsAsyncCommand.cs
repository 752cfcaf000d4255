/*
 * Opens the settings modal: it loads the scene additively and stops if no SettingsRoot came back.
 * Otherwise it configures the root and waits until the modal is shown.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Settings
{
	using System.Collections;
	using Foundation.Commands;
	using Foundation.SceneRoot;
	using UnityEngine;

	public class ShowSettingsAsyncCommand : BaseAsyncCommand
	{
		#region METHODS
		public Coroutine ExecuteAsync()
		{
			return StartCoroutine(Run());
		}

		private IEnumerator Run()
		{
			var popupCommand = CommandFactory.Get<LoadModalSceneCommand<SettingsRoot>>();
			yield return popupCommand.ExecuteAsync(UnityEngine.SceneManagement.LoadSceneMode.Additive);

			var settingsRoot = popupCommand.LoadedSceneRoot;
			
			if (settingsRoot == null)
				yield break;

			// Configure runs before ShowModal so the modal appears already filled with the current
			// settings.
			settingsRoot.Configure();
			yield return popupCommand.ShowModal();
		}
		#endregion
	}
}
