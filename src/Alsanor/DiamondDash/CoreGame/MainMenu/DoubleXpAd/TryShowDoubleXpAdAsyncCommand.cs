/*
 * Opens the double-XP video offer when four conditions all hold: the feature is unlocked, no
 * double XP is running, the popup has not been seen, and a reward video is available. The seen
 * flag is set before the modal scene loads. The scene is loaded additively, set to AskForAds and
 * shown, and the coroutine finishes once ShowModal's yield completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.DoubleXpAd {
    public class TryShowDoubleXpAdAsyncCommand : BaseAsyncCommand {
        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private GameFeatures _gameFeatures;

        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private IVideoAdsManager _videoManager;

        [Inject]
        private Cooldowns _cooldowns;

        public Coroutine ExecuteAsync() {
            return StartCoroutine(Run());
        }

        private IEnumerator Run() {
            bool isFeatureAvailable = _gameFeatures.IsUnlocked(GameFeature.DoubleXpVideoAd);
            // A null end date means no double-XP period is active.
            bool isDoubleXPCurrentlyRunning = _mainPlayer.DoubleXpEndDateTime != null;
            bool areVideoAdsAvailable = _videoManager.IsRewardButtonAvailable(RewardType.DoubleXp);
            bool notSeenInSession = (_videoManager.XpBoostPopupSeen == false);

            if (isFeatureAvailable &&
                isDoubleXPCurrentlyRunning == false &&
                notSeenInSession &&
                areVideoAdsAvailable) {
                // Set before the first yield, so a second run during the scene load already sees
                // the flag and skips.
                _videoManager.XpBoostPopupSeen = true;

                var doubleXpCmd = _commandFactory.Get<LoadModalSceneCommand<DoubleXpAdRoot>>();
                yield return doubleXpCmd.ExecuteAsync(LoadSceneMode.Additive);

                var rewardRoot = doubleXpCmd.LoadedSceneRoot;
                // Configure has to run after loading and before ShowModal so the ask texts and
                // button listener are in place.
                rewardRoot.Configure(DoubleXpAdRoot.ViewState.AskForAds);

                yield return doubleXpCmd.ShowModal();
            }
        }
    }
}
