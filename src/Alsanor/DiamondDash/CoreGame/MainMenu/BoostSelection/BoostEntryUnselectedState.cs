/*
 * Shows a boost entry that can be picked but is not in the saved selection. It has the amount or
 * unlimited-countdown badge and a button that reports a Select change for this boost's base type
 * to BoostSelectionRoot.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class BoostEntryUnselectedState : BoostEntryState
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
            // In this class the _deselectBtn field triggers selection, not deselection.
            _deselectBtn.onClick.AddListener(OnSelectPressed);
        }

        public override void Configure()
        {
            base.Configure();
            _badgeTxt.gameObject.SetActive(!Boost.IsUnlimited());
            _badgeUnlimitedImg.gameObject.SetActive(Boost.IsUnlimited());
            _countdown.gameObject.SetActive(Boost.IsUnlimited());

            if (Boost.IsUnlimited())
            {
                _badgeIconImg.color = _badgeAvaiableColor;
                // Handing Configure to the countdown lets it rebuild this view, for example
                // switching to the amount badge once the unlimited period is over and IsUnlimited
                // is false.
                _countdown.StartCounting(Boost.UnlimitedEndDate.Value, Configure);
            }
            else
            {
                _badgeTxt.text = Boost.Amount.ToString();
                // An amount of 0 shows in the not-available color, and any positive amount in the
                // available one.
                _badgeIconImg.color = Boost.Amount > 0 ? _badgeAvaiableColor : _badgeNotAvaiableColor;
            }
        }

        private void OnSelectPressed()
        {
            AudioManager.Play(AudioManager.AvailableSounds.Click);
            // Sends Select, which adds the index to the saved selection.
            SelectionRoot.OnSelectionChanged(BoostType.Base, SelectionChangeType.Select);
        }
    }
}
