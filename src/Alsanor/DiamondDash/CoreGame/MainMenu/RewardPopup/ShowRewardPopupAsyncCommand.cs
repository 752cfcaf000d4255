/*
 * Loads the base RewardPopupRoot modal scene additively, ends early when no root came back,
 * configures it with the texts, rewards and sound flags, then shows it. Callers can yield on the
 * Coroutine that ExecuteAsync returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup
{
    public class ShowRewardPopupAsyncCommand : BaseAsyncCommand
    {
        #region Injection
        [Inject]
        protected IMainPlayer MainPlayer;
        #endregion

        [Inject]
        private CommandFactory _commandFactory;

        public Coroutine ExecuteAsync(string headerTxt, string subHeaderTxt, Dictionary<RewardType, int> rewards, bool playIntroSound = true, bool playOutroSound = true)
        {
            return StartCoroutine(Run(headerTxt, subHeaderTxt, rewards, playIntroSound, playOutroSound));
        }
        
        public IEnumerator Run(string headerTxt, string subHeaderTxt, Dictionary<RewardType, int> rewards, bool playIntroSound = true, bool playOutroSound = true)
        {
            var rewardPopupCommand = _commandFactory.Get<LoadModalSceneCommand<RewardPopupRoot>>();
            yield return rewardPopupCommand.ExecuteAsync(LoadSceneMode.Additive);

            var rewardRoot = rewardPopupCommand.LoadedSceneRoot;
            // A missing root ends the routine silently, so no popup appears and the caller just
            // resumes.
            if (rewardRoot ==  null){
                yield break;
            }            
            // The dictionary must hold at least one reward and no more than the popup has layouts,
            // because Configure picks its layout by the count.
            rewardRoot.Configure(headerTxt, subHeaderTxt, rewards, playIntroSound, playOutroSound);
            // Yields on what ShowModal returns, so ExecuteAsync's handle completes after that.
            yield return rewardPopupCommand.ShowModal(true);
        }
    }
}
