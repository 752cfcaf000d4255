/*
 * Base view for one mission state. It sets the mission's type sprite, plus a reward sprite and
 * number chosen by the mission's difficulty, and skips whichever of these parts are not assigned
 * in the scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Missions.Core;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
    public class MissionStateController : MonoBehaviour
    {
        [SerializeField]
        private Image _typeImage;
        [SerializeField]
        private Image _rewardImage;
        [SerializeField]
        private Sprite[] _rewardSprites;
        [SerializeField]
        private TextMeshProUGUI _rewardAmount;

        public virtual void UpdateModel(MissionModel missionModel)
        {
            if (_typeImage != null)
            {
                _typeImage.sprite = MissionsInfoHelper.GetSpriteForMission(missionModel);
            }
            if (_rewardAmount != null && _rewardImage != null)
            {
                // The difficulty's integer value indexes the sprite array, and that value plus one
                // is the amount shown. For example, a value of 2 picks _rewardSprites[2] and shows
                // "3", so the array needs one sprite per difficulty value.
                var rewardDifficulty = (int) missionModel.MissionConfigModel.Difficulty;
                _rewardImage.sprite = _rewardSprites[rewardDifficulty];
                _rewardAmount.text = (rewardDifficulty + 1).ToString();
            }
        }
    }
}
