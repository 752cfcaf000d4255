/*
 * Holds the UI references for one level-up layout; LevelUpRoot keeps one such layout for a level
 * that unlocks a feature and one for a level that does not, and fills whichever is active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.LevelUp {
    public class LevelUpContainer : MonoBehaviour {
        public TextMeshProUGUI NewLevelText;

        public GameObject ExperienceScoreBonusContainer;
        public TextMeshProUGUI ExperienceScoreBonusText;

        public GameObject GoldBonusContainer;
        public TextMeshProUGUI GoldBonusText;

        public TextMeshProUGUI FeatureUnlockedTitleText;
        public TextMeshProUGUI FeatureUnlockedDescriptionText;
        public Image FeatureUnlockedImage;
        public Button FeatureUnlockedOkButton;
        public Button FeatureUnlockedPlayButton;
    }
}
