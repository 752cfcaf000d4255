/*
 * Shows one spinning-wheel jackpot reward in a modal. Configure sets the reward's sprite and a
 * localized description built from the reward's type and value. For the unlimited power-up types
 * and the two free-spin types, the value is read as seconds and shown as whole minutes or hours of
 * the named reward. Every other type shows "x" followed by the value.
 */
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Image = UnityEngine.UI.Image;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel.SWJackpotInfo
{
    public class SWJackpotInfoRoot : ModalSceneRoot
    {
        [SerializeField]
        private TextMeshProUGUI _descriptionText;

        [SerializeField]
        private Image _rewardImage;

        [SerializeField]
        private RewardSprites _rewardSprites;

        [Inject]
        private SpinningWheelConfiguration _spinningWheelConfiguration;

        [Inject]
        private IRegularEventsModel _regularEventsModel;

        public void Configure(RewardType rewardType, int rewardValue)
        {
            // The sprite comes from the serialized mapping asset, keyed by reward type.
            _rewardImage.sprite = _rewardSprites.GetRewardSpriteMapping(rewardType).RewardImage;
            _descriptionText.text = GetRewardDescriptionText(rewardType, rewardValue);
        }

        private string GetRewardDescriptionText(RewardType rewardType, int rewardValue)
        {
            // The "x" plus value text is kept only for types that fall to the default branch.
            string description = "x" + rewardValue, rewardName = string.Empty;
            bool isRewardWithValue = false;

            // Both are floored from seconds. For example, 5400 gives 90 minutes and 1 hour (shown
            // as the singular hour text), and 3000 gives 50 minutes and 0 hours.
            int minutes = Mathf.FloorToInt(rewardValue / 60f);
            int hours = Mathf.FloorToInt(rewardValue / 3600f);

            switch (rewardType)
            {
                case RewardType.UnlimitedLife: rewardName = L.Format("label_ul_lives");
                    break;
                case RewardType.UnlimitedBomb: rewardName = L.Format("label_ul_bombs");
                    break;
                case RewardType.UnlimitedTime: rewardName = L.Format("label_ul_time");
                    break;
                case RewardType.UnlimitedColor: rewardName = L.Format("label_ul_color_splash");
                    break;
                case RewardType.UnlimitedHole: rewardName = L.Format("label_ul_blackhole");
                    break;
                case RewardType.UnlimitedSort: rewardName = L.Format("label_ul_supercubes");
                    break;
                case RewardType.WoodSpin: rewardName = L.Format("free_wooden_spin");
                    break;
                case RewardType.DiamondSpin: rewardName = L.Format("free_diamond_spin");
                    break;
                default:
                    isRewardWithValue = true;
                    break;
            }

            if (!isRewardWithValue)
            {
                // Under 3600 seconds, including zero or negative values, the minutes form is used.
                // From 3600 up to 7199 the singular hour form is used, and from 7200 upward the
                // plural form drops any leftover minutes.
                if (hours <= 0)
                {
                    description = L.Format("label_minutesof", minutes, rewardName);
                }
                else if (hours == 1)
                {
                    description = L.Format("label_hourof_singular", hours, rewardName);
                }
                else
                {
                    description = L.Format("label_hoursof", hours, rewardName);
                }
            }

            return description;
        }
    }
}
