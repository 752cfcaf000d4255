/*
 * Loads a modal scene of the given root type additively and shows it as a modal. When loading
 * produces no root, the command ends without showing anything.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.Commands
{
    public class ShowModalSceneAsyncCommand<TModalSceneRoot> : AsyncCommand where TModalSceneRoot : ModalSceneRoot
    {
        public override IEnumerator Run()
        {
            LoadModalSceneCommand<TModalSceneRoot> loadCommand =
                CommandFactory.Get<LoadModalSceneCommand<TModalSceneRoot>>();
            // Additive mode keeps the current scene loaded underneath the modal.
            yield return loadCommand.ExecuteAsync(LoadSceneMode.Additive);

            TModalSceneRoot sceneRoot = loadCommand.LoadedSceneRoot;
            if (sceneRoot == null)
            {
                yield break;
            }

            yield return loadCommand.ShowModal();
        }
    }
}
