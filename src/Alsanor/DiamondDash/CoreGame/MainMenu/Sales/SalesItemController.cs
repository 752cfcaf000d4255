/*
 * Fills one item in a sale with an icon and an amount label. Coins use a dedicated sprite and
 * other types use the RewardSprites mapping. Timed types treat the value as seconds and show whole
 * minutes or whole hours.
 */
using UnityEngine;
using Alsanor.DiamondDash.Services.SpinningWheel;
using TMPro;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales
{
    public class SalesItemController : MonoBehaviour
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
        private Sprite _coinsRewardSprite;
        [SerializeField]
        private RewardSprites _rewardSprites;
        #endregion

        public void Configure(RewardType type, int value)
        {
            // No zero check here, so a value of 0 shows as "x0".
            _itemAmountText.text = GetRewardDescriptionText(type, value);

            switch(type){
                case RewardType.Coins:
                    _itemImage.sprite = _coinsRewardSprite;
                    break;
                default:
                    _itemImage.sprite = _rewardSprites.GetRewardSpriteMapping(type).RewardImage;
                    break;
            }
        }

        private string GetRewardDescriptionText(RewardType rewardType, int rewardValue)
        {
            // Plain ToString is used, so there is no localized grouping: 12000 shows as "x12000".
            var Description = "x" + rewardValue.ToString();

            // Both results are floored seconds: 7200 gives "2" plus the hour shorthand, 600 gives
            // "10min", and 59 gives "0min".
            int minutes = Mathf.FloorToInt(rewardValue / 60f);
            int hours = Mathf.FloorToInt(rewardValue / (60f * 60f));

            switch (rewardType)
            {
                // These cases share one time format, and any other type keeps the "x" form.
                case RewardType.UnlimitedLife:

                case RewardType.UnlimitedBomb:

                case RewardType.UnlimitedTime:

                case RewardType.UnlimitedColor:

                case RewardType.UnlimitedHole:

                case RewardType.UnlimitedSort:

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
