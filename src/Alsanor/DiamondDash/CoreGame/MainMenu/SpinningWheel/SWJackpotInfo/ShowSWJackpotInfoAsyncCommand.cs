/*
 * Opens the jackpot info modal for a reward. The returned coroutine loads the modal scene,
 * configures its root with the reward and then waits on showing it, so callers can yield until
 * that finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel.SWJackpotInfo
{
    public class ShowSWJackpotInfoAsyncCommand : BaseAsyncCommand
    {
        public Coroutine ExecuteAsync(RewardType rewardType, int rewardValue)
        {
            return StartCoroutine(Run(rewardType, rewardValue));
        }

        private IEnumerator Run(RewardType rewardType, int rewardValue)
        {
            var command = CommandFactory.Get<LoadModalSceneCommand<SWJackpotInfoRoot>>();
            yield return command.ExecuteAsync();

            var sWJackpotRoot = command.LoadedSceneRoot;
            // If loading produced no root, the coroutine ends without showing anything.
            if (sWJackpotRoot == null)
                yield break;

            sWJackpotRoot.Configure(rewardType, rewardValue);
            yield return command.ShowModal();
        }
    }
}
