/*
 * A HUD badge showing how many spinning-wheel tickets the player holds. Configure must run before
 * Start, since the loop Start launches uses all three dependencies. Once per second the loop runs
 * the wheel timer check, sums tickets from the wheels that are unlocked, and shows the sum or
 * hides the badge.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud {
    public class SpinsAmountHudView : MonoBehaviour {
        [SerializeField]
        private RectTransform _spinningWheelNotificationRoot;
        [SerializeField]
        private TextMeshProUGUI _spinningWheelNotificationCountText;

        private CommandFactory _commandFactory;
        private IMainPlayer _mainPlayer;
        private GameFeatures _gameFeatures;
        
        public void Configure(IMainPlayer mainPlayer, CommandFactory commandFactory, GameFeatures gameFeatures) {
            _commandFactory = commandFactory;
            _mainPlayer = mainPlayer;
            _gameFeatures = gameFeatures;
        }

        private void Start() {
            StartCoroutine(UpdateView());
        }

        private IEnumerator UpdateView() {
            // One WaitForSeconds instance is reused on every pass instead of allocating a new one.
            var wait = new WaitForSeconds(1);
            // Runs until Unity stops the coroutine, which happens when this object is disabled or
            // destroyed.
            while (true) {
                // The timer check runs before the tickets are read on each pass.
                _commandFactory.Get<SpinningWheelCheckTimersCommand>().Execute();

                bool isWoodenWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
                bool isDiamondWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);

                int ticketsSum = 0;

                if (isWoodenWheelUnlocked) {
                    ticketsSum += _mainPlayer.SpinningWheelWoodInventory.GetSpinTickets();
                }
                if (isDiamondWheelUnlocked) {
                    ticketsSum += _mainPlayer.SpinningWheelDiamondInventory.GetSpinTickets();
                }

                // Zero tickets hides the badge.
                if (ticketsSum > 0) {
                    _spinningWheelNotificationRoot.gameObject.SetActive(true);
                    // Counts above the configured maximum show the fixed text "99+", e.g. 120
                    // tickets with a maximum of 99.
                    if (ticketsSum > DdConfiguration.Menu.SpinningWheel.MaxNumberNotification) {
                        _spinningWheelNotificationCountText.text = "99+";
                    } else {
                        _spinningWheelNotificationCountText.text = ticketsSum.ToString();
                    }
                } else {
                    _spinningWheelNotificationRoot.gameObject.SetActive(false);
                }

                yield return wait;
            }
        }
    }
}
