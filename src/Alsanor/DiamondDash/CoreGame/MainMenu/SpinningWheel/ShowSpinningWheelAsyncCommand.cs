/*
 * Loads the spinning wheel as an additive modal scene, configures it with an optional starting
 * wheel type and a nav-bar flag, then waits for the modal to show; a null root ends the coroutine
 * early.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    public class ShowSpinningWheelAsyncCommand : BaseAsyncCommand
    {
        /// <summary>
        /// Always passes hideNavBar as false; callers that need it hidden must start Run themselves
        /// with true, for example by yielding it.
        /// </summary>
        public Coroutine ExecuteAsync(WheelType? initialWheelType = null)
        {
            return StartCoroutine(Run(initialWheelType));
        }

        public IEnumerator Run(WheelType? initialWheelType = null, bool hideNavBar = false)
        {
            var command = CommandFactory.Get<LoadModalSceneCommand<SpinningWheelRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive, null);

            SpinningWheelRoot spinningWheelRoot = command.LoadedSceneRoot;
            if (spinningWheelRoot == null)
            {
                yield break;
            }

            spinningWheelRoot.Configure(initialWheelType, hideNavBar);
            yield return command.ShowModal(true);
        }
    }
}
