/*
 * Root of the main menu scene. When asked to, its Configure coroutine loads the home scene
 * additively, configures it with the tournaments flag and shows it as a modal; otherwise it
 * finishes at once.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;

namespace Alsanor.DiamondDash.CoreGame.MainMenu
{
    public class MainMenuRoot : SceneRoot
    {
        [Inject]
        private CoroutineRunner _coroutineRunner;
        [Inject]
        private CommandFactory _commandFactory;

        public IEnumerator Configure(bool loadHome, bool openTournaments)
        {
            if (loadHome)
            {
                LoadModalSceneCommand<NewHomeRoot> command = _commandFactory.Get<LoadModalSceneCommand<NewHomeRoot>>();
                yield return command.ExecuteAsync(LoadSceneMode.Additive, null);
                NewHomeRoot sceneRoot = command.LoadedSceneRoot;
                // The loaded root is configured before ShowModal, so the modal opens already set
                // up.
                sceneRoot.Configure(openTournaments);
                yield return command.ShowModal(false);
            }
        }
    }
}
