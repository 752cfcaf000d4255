/*
 * Loads the welcome scene in single mode, replacing the open scenes. Once the load has finished,
 * it calls Configure on the scene's root. ExecuteAsync starts the same steps as a coroutine.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Welcome {
    public class LoadWelcomeAsyncCommand : BaseAsyncCommand {
        public Coroutine ExecuteAsync() {
            return StartCoroutine(Run());
        }

        public IEnumerator Run() {
            LoadSceneCommand<WelcomeRoot> command = CommandFactory.Get<LoadSceneCommand<WelcomeRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Single);
            WelcomeRoot welcomeRoot = command.LoadedSceneRoot;
            welcomeRoot.Configure();
        }
    }
}
