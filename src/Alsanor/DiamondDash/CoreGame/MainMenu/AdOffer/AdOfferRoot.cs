/*
 * Modal popup that offers a video ad in exchange for a double XP boost. Configure fills in
 * localized texts and hooks up the button, and pressing the button plays the ad. Only a completed
 * ad grants the boost, records the reward consumption, sets WatchedVideo and dismisses the popup.
 * Any other ad result re-enables the button so the player can try again.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Services.SpinningWheel;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.AdOffer
{
    public class AdOfferRoot : ModalSceneRoot
    {
        private const string DoubleXpTrackingSTring = "DoubleXp";

        [SerializeField]
        private TextMeshProUGUI _headerTxt;

        [SerializeField]
        private TextMeshProUGUI _subHeaderTxt;

        [SerializeField]
        private TextMeshProUGUI _buttonTxt;

        [SerializeField]
        private Button _watchAdBtn;

        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private IVideoAdsManager _videoManager;

        [Inject]
        private IMainPlayer _mainPlayer;

        /// <summary>
        /// Read by the caller after the modal has closed, to decide whether to run the reward flow.
        /// </summary>
        public bool WatchedVideo { get; private set; }

        /// <summary>
        /// Resets WatchedVideo and adds the click listener on every call, so calling it twice makes
        /// one press start two ad routines.
        /// </summary>
        public void Configure()
        {
            WatchedVideo = false;
            _headerTxt.text = L.Format( "label_EventBanner_Halloween_DoubleXP_Info" );
            _subHeaderTxt.text = L.Format( "video_ads_xp_boost_watch_and_get_x_hours", 2.0f );
            _buttonTxt.text = L.Format( "buttonAdColonyAskPopup" );

            _watchAdBtn.onClick.AddListener( OnWatchAdButtonPressed );
        }

        private void OnWatchAdButtonPressed()
        {
            // Disabling the button first keeps repeat presses from starting a second ad while one
            // is running.
            _watchAdBtn.interactable = false;

            StartCoroutine( WatchVideoRoutine() );
        }

        private IEnumerator WatchVideoRoutine()
        {
            var showVideoAdCommand = _commandFactory.Get<ShowVideoAdCommand>();

            yield return showVideoAdCommand.ExecuteAsync( DoubleXpTrackingSTring );

            switch( showVideoAdCommand.Result )
            {
                // Only End grants the reward. The transaction, the reward record and the flag are
                // all set before Dismiss closes the popup.
                case ShowVideoAdCommand.ShowResult.End:
                {
                    Debug.Log( "Ads callback: Finished ads movie" );
                    _mainPlayer.ExecuteTransaction( new SetDoubleXpDateTransaction() );
                    _videoManager.PersistRewardConsumption( RewardType.DoubleXp );
                    WatchedVideo = true;
                    Dismiss();

                    break;
                }
                default:
                {
                    _watchAdBtn.interactable = true;
                    Debug.Log( "Ads callback: Aborted" );

                    break;
                }
            }
        }
    }
}
