/*
 * Opens the missions cheat screen. A coroutine loads the MissionsCheatingRoot modal scene
 * additively, configures its root with the chosen difficulty, and then shows it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Missions;

namespace Alsanor.DiamondDash.Cheats
{
    public class ShowMissionsCheatingAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private CommandFactory _commandFactory;

        public Coroutine ExecuteAsync(MissionDifficulty diff)
        {
            return StartCoroutine(Run(diff));
        }

        private IEnumerator Run(MissionDifficulty diff)
        {
            var cmd = _commandFactory.Get<LoadModalSceneCommand<MissionsCheatingRoot>>();
            yield return cmd.ExecuteAsync(LoadSceneMode.Additive, null);

            var root = cmd.LoadedSceneRoot;
            // If the loaded scene has no root, the coroutine stops without configuring or showing
            // anything.
            if (root == null)
            {
                yield break;
            }

            // Configure runs before ShowModal, so the screen already holds the difficulty when it
            // appears.
            root.Configure(diff);

            yield return cmd.ShowModal(true);
        }
    }
}
