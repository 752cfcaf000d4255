/*
 * Fills one reward slot in a reward popup with an icon taken from the RewardSprites mappings and
 * an amount label. Lives above one use the LivesMult icon. Timed rewards treat the value as
 * seconds and show it as whole minutes or whole hours.
 */
using UnityEngine;
using Alsanor.DiamondDash.Services.SpinningWheel;
using TMPro;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup
{
    public class RewardItemController : MonoBehaviour
    {
        #region UI Elements
        [Header("UI Elements")]
        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private TextMeshProUGUI _itemAmountText;
        #endregion

        #region Reward Sprites
        [Header("Reward Sprites")]
        [SerializeField]
        private RewardSprites _rewardSprites;
        #endregion

        public void Configure(RewardType type, int value)
        {
            // A value of 0 shows no text and skips formatting.
            _itemAmountText.text = value == 0 ? string.Empty:GetRewardDescriptionText(type, value);

            switch(type){
                case RewardType.Lives:
                    
                    // A value of 2 or more uses the LivesMult icon; 1, 0 or a negative value uses
                    // the single-life icon.
                    if(value > 1){
                        _itemImage.sprite = _rewardSprites.GetRewardSpriteMapping(RewardType.LivesMult).RewardImage;
                    } else {
                        _itemImage.sprite = _rewardSprites.GetRewardSpriteMapping(RewardType.Lives).RewardImage;
                    }
                    break;
                default:
                    
                    _itemImage.sprite = _rewardSprites.GetRewardSpriteMapping(type).RewardImage;
                    break;
            }
        }

        private string GetRewardDescriptionText(RewardType rewardType, int rewardValue)
        {
            // This default "x" plus a localized number is kept for every type outside the timed
            // group below.
            var Description = "x" + L.FormatNumber(rewardValue);

            // The value counts seconds, and both results are floored: 1800 gives 30 minutes and 0
            // hours, so "30min"; 5400 gives 1 hour, so the 30 extra minutes are dropped.
            int minutes = Mathf.FloorToInt(rewardValue / 60f);
            int hours = Mathf.FloorToInt(rewardValue / (60f * 60f));

            switch (rewardType)
            {
                // All of these cases fall through to one shared time format, and DoubleXp is
                // included.
                case RewardType.UnlimitedLife:

                case RewardType.UnlimitedBomb:

                case RewardType.UnlimitedTime:

                case RewardType.UnlimitedColor:

                case RewardType.UnlimitedHole:

                case RewardType.UnlimitedSort:

                case RewardType.DoubleXp:

                    if (hours <= 0){
                        Description = minutes.ToString() +"min"; 
                    } else {
                        Description = hours.ToString() + L.Format("hour_shorthand");
                    }
                    break;
            }
            return Description;
        }
    }
}
