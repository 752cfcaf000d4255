/*
 * Shows an in-progress mission with its localized description, a progress slider and a count/goal
 * text. The count is tweened from the mission's previous count to its current one over the
 * configured mission animation duration.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Missions.Core;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
    public class InProgressStateController : MissionStateController
    {
        [SerializeField]
        private TextMeshProUGUI _missionText;
        [SerializeField]
        private Slider _progressSlider;
        [SerializeField]
        private GameObject _progressSliderFillArea;
        [SerializeField]
        private TextMeshProUGUI _progressText;

        public override void UpdateModel(MissionModel missionModel)
        {
            base.UpdateModel(missionModel);    
            _missionText.text = MissionsInfoHelper.GetLocalizedDescriptionTextForMission(missionModel);
            AnimateProgress(missionModel);
        }

        private void AnimateProgress(MissionModel missionModel)
        {
            // The tween drives this local value; the getter and setter below both close over it.
            float currentCount = missionModel.PreviousCount;
            // Starts at -1 so the first setter call always writes the text, even for a count of 0.
            int currentCountInt = -1;
            int goal = missionModel.MissionConfigModel.Goal;

            DOTween.To(() =>
            {
                return currentCount;
            }, (float newCount) =>
            {
                currentCount = newCount;
                // A float divided by an int gives a float ratio; for example, a count of 7.4 with
                // goal 10 gives 0.74. The slider value is clamped to 0..1, so counts past the goal
                // show a full bar.
                float currentProgressAmount = currentCount / goal;
                _progressSlider.value = Mathf.Max(0f, Mathf.Min(1f, currentProgressAmount));

                // The text changes only when the whole part changes; for goal 10, every value from
                // 7.0 to 7.99 shows "7/10".
                if ((int)currentCount != currentCountInt)
                {
                    currentCountInt = (int)currentCount;
                    UpdateProgressText(currentCountInt, goal);
                }
            }, missionModel.Count, DdConfiguration.Missions.MissionCountAnimationDuration);
        }

        private void UpdateProgressText(int count, int goal)
        {
            _progressText.text = count + "/" + goal;
        }
    }
}
