/*
 * Shows the player's lives in the main menu HUD in one of three forms: the current count, a
 * countdown to the next life, or a countdown to the end of unlimited lives. Reconfigure supplies
 * the player and the HUD root. While the component is enabled, a coroutine calls UpdateView once a
 * second and skips the call until a player is set. Pressing the button asks the root to open the
 * get-lives screen, except while lives are unlimited.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud {
    [AddComponentMenu("[Menu]/Hud/LivesHudView")]
    public class LivesHudView : MonoBehaviour {

        private State _state;

        [SerializeField]
        private CountdownTimerJoined _countdownTimer;
        [SerializeField]
        private TextMeshProUGUI _livesAmount;

        [SerializeField]
        private GameObject _unlimitedImage;
        [SerializeField]
        private GameObject _buyImage;

        [SerializeField]
        private Button _button;

        /// <summary>
        /// Setting the state also swaps the images: the unlimited image shows only in Unlimited,
        /// and the buy image shows in both other states.
        /// </summary>
        private State CurrentState {
            get {return _state;}
            set {
                _state=value;
                _unlimitedImage.SetActive(_state == State.Unlimited);
                _buyImage.SetActive(_state != State.Unlimited);
            }
        }

        private Alsanor.DiamondDash.MainPlayer.IMainPlayer _mainPlayer;
        private MainMenuHudRoot _root;
        private int _lastAmount;

        /// <summary>
        /// Must be called before the button is used, because OnButtonPressed reads both fields.
        /// </summary>
        public void Reconfigure(MainMenuHudRoot root, Alsanor.DiamondDash.MainPlayer.IMainPlayer mainPlayer)
        {
            _root = root;
            _mainPlayer=mainPlayer;
            UpdateView();
        }

        // Use this for initialization
        void Start()
        {
            _button.onClick.AddListener(OnButtonPressed);
            CurrentState = State.Normal;
        }

        private void OnButtonPressed()
        {
            // Checked again here even though UpdateView disables the button, because the button
            // state is only refreshed once a second.
            var unlimited = _mainPlayer.Lives.IsUnlimited();
            if(unlimited == false)
            {
                _root.OnLivesPressed();
            }
        }

        private void OnEnable(){
            // Stopping first means a re-enable cannot leave a second loop running.
            StopUpdate();
            _coroutine = StartCoroutine(UpdateViewEnumerator());
        }

        private void OnDisable()
        {
            StopUpdate();
        }

        private void StopUpdate()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
        }

        Coroutine _coroutine;

        IEnumerator UpdateViewEnumerator()
        {
            var wait = new WaitForSeconds(1.0f);
            while(true)
            {
                if(_mainPlayer!=null) UpdateView();
                yield return wait;
            }
        }

        enum State {
            Normal,
            Unlimited,
            NewLiveIn
        }

        void UpdateView() {
            var unlimited = _mainPlayer.Lives.IsUnlimited();
            // A new-life countdown applies only when no lives are left and the time of the next
            // life is known.
            var newLiveIn =  _mainPlayer.Lives.Amount < 1 && _mainPlayer.DateTimeOfNewLife.HasValue;
            _button.enabled = unlimited == false;

            if(unlimited) {
                CurrentState=State.Unlimited;
                _countdownTimer.StartCounting(_mainPlayer.Lives.UnlimitedEndDate.Value, null);
            }
            else if(newLiveIn) {
                CurrentState=State.NewLiveIn;
                _countdownTimer.StartCounting(_mainPlayer.DateTimeOfNewLife.Value, null);
            }
            else {
                // On the way back from a countdown, the timer is stopped and an amount animation
                // is started with the current amount as both its start and its end.
                if(CurrentState!=State.Normal) {
                    CurrentState=State.Normal;
                    _countdownTimer.StopCounting();
                    this.StartCoroutine(TextUtils.AnimateAmountChange(_livesAmount, _mainPlayer.Lives.Amount, _mainPlayer.Lives.Amount, 1f));
                }
                // _lastAmount starts at 0, so the first normal update animates from, say, 0 to 5.
                // Later updates animate only when the count changes, for example from 5 to 4 after
                // a life is spent.
                if(_mainPlayer.Lives.Amount != _lastAmount) {
                    
                    var to = _mainPlayer.Lives.Amount;
                    this.StartCoroutine(TextUtils.AnimateAmountChange(_livesAmount, _lastAmount, to, 1f));
                    _lastAmount = to;
                }
            }
        }
    }
}
