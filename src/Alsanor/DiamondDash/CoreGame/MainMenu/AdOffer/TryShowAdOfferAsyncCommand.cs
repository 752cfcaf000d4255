/*
 * Decides whether to offer the double XP video ad. If so, it loads and shows the AdOfferRoot
 * popup, waits for it to close, and runs the reward command when the ad was watched.
 */
using Alsanor.DiamondDash.Cheats;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Services.SpinningWheel;
using System.Collections;
using Alsanor.DiamondDash.CoreGame.UiElements;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.AdOffer
{
    public class TryShowAdOfferAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private GameFeatures _gameFeatures;

        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private IVideoAdsManager _videoManager;

        [Inject]
        private ModalSceneManager _modalSceneManager;

        public IEnumerator Run()
        {
            var noFastFlow = !Cheating.IsEnabled ( Cheating.Cheat.FastFlow );
            var isFeatureAvailable = _gameFeatures.IsUnlocked ( GameFeature.DoubleXpVideoAd );
            var isDoubleXPCurrentlyRunning = _mainPlayer.DoubleXpEndDateTime.HasValue;
            var areVideoAdsAvailable = _videoManager.IsRewardButtonAvailable ( RewardType.DoubleXp );
            var notSeenInSession = !_videoManager.XpBoostPopupSeen;

            // All five conditions must hold: the fast-flow cheat is off, the feature is unlocked,
            // no double XP end date is set, a reward ad is available for DoubleXp, and the popup
            // has not yet been flagged as seen.
            if ( noFastFlow &&
                isFeatureAvailable &&
                !isDoubleXPCurrentlyRunning &&
                notSeenInSession &&
                areVideoAdsAvailable )
            {
                _modalSceneManager.PauseResume ( true );
                
				// The seen flag is set before the scene loads, so even a failed load counts and
				// the offer is not tried again while the flag stays set.
				_videoManager.XpBoostPopupSeen = true;

                LoadModalSceneCommand<AdOfferRoot> doubleXpCmd = _commandFactory.Get<LoadModalSceneCommand<AdOfferRoot>>();
                yield return doubleXpCmd.ExecuteAsync ( UnityEngine.SceneManagement.LoadSceneMode.Additive );

                var adOfferRoot = doubleXpCmd.LoadedSceneRoot;
                if ( adOfferRoot == null )
                {
                    yield break;
                }

                adOfferRoot.Configure();
                // Waiting on ShowModal lets WatchedVideo be read only after the popup has closed.
                yield return doubleXpCmd.ShowModal ( true );

                if (adOfferRoot.WatchedVideo)
                {
                    // The reward command receives an End result, the DoubleXp reward type and the
                    // fixed arguments shown.
                    var rewardCmd = CommandFactory.Get<ShowVideoAdRewardCommand>();
                    yield return rewardCmd.Run(ShowVideoAdCommand.ShowResult.End,
                        RewardType.DoubleXp,
                        7200,
                        false);
                }
            }
        }
    }
}
