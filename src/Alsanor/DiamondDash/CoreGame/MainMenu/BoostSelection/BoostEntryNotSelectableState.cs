/*
 * Shows a boost entry that can't be picked right now. It has the same amount or
 * unlimited-countdown badge as the other entry views, but no select or deselect button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class BoostEntryNotSelectableState : BoostEntryState
    {
        [SerializeField]
        private Image _badgeIconImg;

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

        public override void Configure()
        {
            base.Configure();
            _badgeTxt.gameObject.SetActive(!Boost.IsUnlimited());
            _badgeUnlimitedImg.gameObject.SetActive(Boost.IsUnlimited());
            _countdown.gameObject.SetActive(Boost.IsUnlimited());

            if (Boost.IsUnlimited())
            {
                _badgeIconImg.color = _badgeAvaiableColor;
                // Passing Configure as the callback lets the countdown rebuild the badge, so a
                // boost that is no longer unlimited shows its amount again.
                _countdown.StartCounting(Boost.UnlimitedEndDate.Value, Configure);
            }
            else
            {
                _badgeTxt.text = Boost.Amount.ToString();
                // A zero amount uses the not-available color.
                _badgeIconImg.color = Boost.Amount > 0 ? _badgeAvaiableColor : _badgeNotAvaiableColor;
            }
        }
    }
}
