/*
 * Extends scene loading so the loaded modal root can be shown. The root is notified first, then
 * handed to the injected ModalSceneManager.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Foundation.SceneRoot
{
	public class LoadModalSceneCommand<TModalSceneRoot> : LoadSceneCommand<TModalSceneRoot> where TModalSceneRoot : ModalSceneRoot
	{
		[Inject]
		private ModalSceneManager _modalBackgroundManager { get; set; }
		
		/// <summary>
		/// Not an iterator, so OnShowModal runs immediately when ShowModal is called, not when the
		/// returned coroutine starts.
		/// </summary>
		public IEnumerator ShowModal(bool waitForDismiss = true)
		{
			LoadedSceneRoot.OnShowModal();
			return _modalBackgroundManager.Run(LoadedSceneRoot, waitForDismiss);
		}
	}
}
