/*
 * Shows a boost entry in its view for removing a selected boost. A badge shows either the owned
 * amount or, for unlimited boosts, an unlimited icon with a countdown. Its button reports a
 * Deselect change for this boost's base type to BoostSelectionRoot, which removes that index from
 * the player's saved selection.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class BoostEntryDeselectedState : BoostEntryState
    {
        [SerializeField]
        private Image _badgeIconImg;

        [SerializeField]
        private Button _deselectBtn;

        [SerializeField]
        private TextMeshProUGUI _badgeTxt;

        [SerializeField]
        private Image _badgeUnlimitedImg;

        [SerializeField]
        private CountdownTimerJoined _countdown;

        [SerializeField]
        private Color _badgeAvaiableColor = Color.green;

        [SerializeField]
        private Color _badgeNotAvaiableColor = Color.red;

        private void Start()
        {
            _deselectBtn.onClick.AddListener(OnDeselectPressed);
        }

        public override void Configure()
        {
            base.Configure();
            // Exactly one of the amount text and the unlimited icon is visible, and the countdown
            // appears only for unlimited boosts.
            _badgeTxt.gameObject.SetActive(!Boost.IsUnlimited());
            _badgeUnlimitedImg.gameObject.SetActive(Boost.IsUnlimited());
            _countdown.gameObject.SetActive(Boost.IsUnlimited());

            if (Boost.IsUnlimited())
            {
                _badgeIconImg.color = _badgeAvaiableColor;
                // Configure is handed over as the callback, so whenever the countdown invokes it
                // the badge is rebuilt from the boost's current state, for example falling back to
                // the amount text once IsUnlimited is false.
                _countdown.StartCounting(Boost.UnlimitedEndDate.Value, Configure);
            }
            else
            {
                _badgeTxt.text = Boost.Amount.ToString();
                // An amount of 0 shows "0" in the not-available color, while 2 shows "2" in the
                // available color.
                _badgeIconImg.color = Boost.Amount > 0 ? _badgeAvaiableColor : _badgeNotAvaiableColor;
            }
        }

        private void OnDeselectPressed()
        {
            AudioManager.Play(AudioManager.AvailableSounds.Click);
            SelectionRoot.OnSelectionChanged(BoostType.Base, SelectionChangeType.Deselect);
        }
    }
}
