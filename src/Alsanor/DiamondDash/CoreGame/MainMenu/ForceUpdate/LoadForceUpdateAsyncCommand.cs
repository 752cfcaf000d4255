/*
 * Loads the ForceUpdateRoot scene in Single mode, which replaces the loaded scenes. It then
 * configures the root for the given update mode and waits until the root reports Finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using static Alsanor.DiamondDash.Services.UpdateChecker;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.ForceUpdate
{
    public class LoadForceUpdateAsyncCommand : BaseAsyncCommand
    {
        public Coroutine ExecuteAsync(Mode updateMode)
        {
            return StartCoroutine(Run(updateMode));
        }

        public IEnumerator Run(Mode updateMode)
        {
            LoadSceneCommand<ForceUpdateRoot> command = CommandFactory.Get<LoadSceneCommand<ForceUpdateRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Single);
            var forceUpdateRoot = command.LoadedSceneRoot;

            forceUpdateRoot.Configure(updateMode);
            // WaitUntil checks every frame. In Force mode nothing sets Finished, so this wait does
            // not complete.
            yield return new WaitUntil(() => forceUpdateRoot.Finished);
        }
    }
}
