/*
 * Shows jackpot progress as a row of overlay images next to the jackpot reward's sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    public class SpinningWheelJackpotView : MonoBehaviour
    {
        [SerializeField]
        private List<Image> _countOverlays;
        [SerializeField]
        private Image _jackpotImage;
        [SerializeField]
        private RewardSprites _rewardSprites;
        
        
        /// <summary>
        /// Overlay i is active when i is below segmentsCount: with 5 overlays and a count of 3,
        /// overlays 0 to 2 show. A count above the overlay count shows them all, and zero or a
        /// negative count shows none.
        /// </summary>
        public void UpdateState(int segmentsCount, RewardType jackpotRewardType)
        {
            _jackpotImage.sprite = _rewardSprites.GetRewardSpriteMapping(jackpotRewardType).RewardImage;
            for (var i = 0; i < _countOverlays.Count; i++)
            {
                var active = i < segmentsCount;
                _countOverlays[i].gameObject.SetActive(active);
            }
        }
    }
}
