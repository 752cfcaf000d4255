/*
 * Modal that offers a rewarded video for double XP. Configure sets the starting state and wires
 * the confirm button, and each state change rewrites the header, subheader and button texts.
 * Pressing confirm disables the button. In AskForAds it plays a video through ShowVideoAdCommand.
 * A finished video applies the double-XP transaction, records the reward as consumed, switches to
 * Feedback and re-enables the button; any other result dismisses the modal. In Feedback, confirm
 * dismisses.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.DoubleXpAd {
    public class DoubleXpAdRoot : ModalSceneRoot {
        /// <summary>
        /// Passed to the video ad command with each request.
        /// </summary>
        private const string DoubleXpTrackingSTring = "DoubleXp";

        [Inject]
        private CommandFactory _commandFactory;
        
        [Inject]
        private IVideoAdsManager _videoManager;

        [Inject]
        private IMainPlayer _mainPlayer;

        [SerializeField]
        private TextMeshProUGUI _headerTxt;

        [SerializeField]
        private TextMeshProUGUI _subHeaderTxt;

        [SerializeField]
        private TextMeshProUGUI _buttonTxt;

        [SerializeField]
        private Button _confirmBtn;

        private ViewState _state = ViewState.None;
        /// <summary>
        /// Assigning the current value is a no-op, so the texts are rewritten only on a real
        /// change.
        /// </summary>
        public ViewState State {
            get { return _state; }
            set {
                if (_state == value) {
                    return;
                }

                _state = value;
                OnViewStateChanged();
            }
        }

        public enum ViewState {
            None,

            AskForAds,
            Feedback
        }

        /// <summary>
        /// The listener is added on every call, so this is expected to run once per loaded modal
        /// before it is shown.
        /// </summary>
        public void Configure(ViewState state) {
            State = state;

            _confirmBtn.onClick.AddListener(OnConfirmButtonPressed);
        }

        /// <summary>
        /// None has no case, so in that state the texts keep whatever the scene holds; the 2f fills
        /// the hours or multiplier placeholder in the localised strings.
        /// </summary>
        private void OnViewStateChanged() {
            switch (State) {
                case ViewState.AskForAds: {
                    _headerTxt.text = L.Format("label_EventBanner_Halloween_DoubleXP_Info");
                    _subHeaderTxt.text = L.Format("video_ads_xp_boost_watch_and_get_x_hours", 2f);
                    _buttonTxt.text = L.Format("buttonAdColonyAskPopup");
                    break;
                }
                case ViewState.Feedback: {
                    _headerTxt.text = L.Format("common_activated");
                    _subHeaderTxt.text = L.Format("video_ads_xp_boost_enjoy_double_xp", 2f);
                    _buttonTxt.text = L.Format("button_play");
                    break;
                }
            }
        }

        private void OnConfirmButtonPressed() {
            // Disabled first so a second tap cannot start another video or dismiss twice; it is
            // re-enabled only after a finished video.
            _confirmBtn.interactable = false;

            switch (State) {
                case ViewState.AskForAds: {
                    StartCoroutine(WatchVideoRoutine());
                    break;
                }
                case ViewState.Feedback: {
                    Dismiss();
                    break;
                }
            }
        }

        private IEnumerator WatchVideoRoutine() {
            ShowVideoAdCommand showVideoAdCommand = _commandFactory.Get<ShowVideoAdCommand>();
            yield return showVideoAdCommand.ExecuteAsync(DoubleXpTrackingSTring);

            // Only End counts as success; every other result falls through to Dismiss below.
            switch (showVideoAdCommand.Result) {
                case ShowVideoAdCommand.ShowResult.End: {
                    Debug.Log("Ads callback: Finished ads movie");
                    _mainPlayer.ExecuteTransaction(new SetDoubleXpDateTransaction());

                    _videoManager.PersistRewardConsumption(RewardType.DoubleXp);

                    State = ViewState.Feedback;
                    _confirmBtn.interactable = true;
                    // Exits without dismissing, so the modal stays open showing the Feedback
                    // texts.
                    yield break;
                }
            }

            Dismiss();
            Debug.Log("Ads callback: Aborted");
        }
    }
}
