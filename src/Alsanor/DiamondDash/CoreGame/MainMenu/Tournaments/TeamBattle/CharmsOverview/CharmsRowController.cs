/*
 * Renders one charm row from a CharmConfiguration. The slider spans 0 to ProgressGoal and takes
 * ProgressCurrent as its value, while three labels show the level, the progress and the bonus.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsOverview {
    public class CharmsRowController : MonoBehaviour {

        [SerializeField] private Slider _progressSlider;
        [SerializeField] private GameObject _progressSliderFillArea;
        [SerializeField] private TextMeshProUGUI _charmLevelText;
        [SerializeField] private TextMeshProUGUI _progressText;
        [SerializeField] private TextMeshProUGUI _scoreBonusText;

        public void Configure(CharmsOverviewRoot.CharmConfiguration charmConfiguration) {
            _progressSlider.minValue = 0;
            _progressSlider.maxValue = charmConfiguration.ProgressGoal;
            _progressSlider.value = charmConfiguration.ProgressCurrent;

            // The fill area is switched off when there is no progress, so a zero value shows an
            // empty bar.
            _progressSliderFillArea.SetActive(charmConfiguration.ProgressCurrent > 0);
            
            // For example, Level 2, MaxLevel 5, progress 12 of 30 and bonus 15 give "2/5", "12/30"
            // and "+15%".
            _charmLevelText.text = charmConfiguration.Level + "/" + charmConfiguration.MaxLevel;
            _progressText.text = charmConfiguration.ProgressCurrent + "/" + charmConfiguration.ProgressGoal;
            _scoreBonusText.text = "+" + charmConfiguration.ScoreBonus + "%";
            
        }
    }
}
