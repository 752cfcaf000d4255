/*
 * Shows a charm upgrade modal that animates the charm level and then closes itself. Configure sets
 * the charm sprite and the bonus text and starts a tween from the previous to the current charm
 * count; the tween rewrites the level label whenever the floored count crosses a level goal.
 * Configure also starts a timer coroutine that dismisses the screen after a configured duration.
 * Levels, bonus and the cap all come from the TeamBattleCharmConfiguration in the Configuration.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsUpgrade {
    public class CharmsUpgradeRoot : ModalSceneRoot {
        [SerializeField] private Image _charmImage;
        [SerializeField] private TextMeshProUGUI _charmLevelText;
        [SerializeField] private TextMeshProUGUI _scoreBonusText;

        [SerializeField] private TbPlayerCellAssetsMappings _tbPlayerCellAssetsMappings;

        public void Configure(Configuration configuration) {
            UpdateCharmImage(configuration);

            // The count is capped at the highest goal, so the tween ends on the last level
            // threshold. The bonus uses the uncapped count, which gives the same level once past
            // the cap.
            var maxCount = configuration.CharmConfiguration.GetMaxCount();
            // Example: a bonus of 0.25 becomes 25, which is formatted through the
            // ui_plus_percentage text key.
            var bonusPercentage = Mathf.FloorToInt(configuration.CharmConfiguration.GetBonus(configuration.CharmCount) * 100);
            var count = Mathf.Min(configuration.CharmCount, maxCount);
            var previousCount = configuration.PreviousCharmCount;

            _scoreBonusText.text = L.Format("ui_plus_percentage", bonusPercentage);

            UpdateCharmProgress(configuration, previousCount, count);
            
            StartCoroutine(DismissScreen());
        }

        private void UpdateCharmImage(Configuration configuration) {

            // A charm type other than Daily, Round or Boost logs an error and leaves the sprite
            // null.
            Sprite charmImage = null;
            switch (configuration.CharmType) {
                case TeamBattleCharm.Daily:
                    charmImage = _tbPlayerCellAssetsMappings.Mapping.DailyCharm;
                    break;
                case TeamBattleCharm.Round:
                    charmImage = _tbPlayerCellAssetsMappings.Mapping.RoundCharm;
                    break;
                case TeamBattleCharm.Boost:
                    charmImage = _tbPlayerCellAssetsMappings.Mapping.BoostCharm;
                    break;
                default:
                    WooDebug.LogError("Charm image not found!");
                    break;
            }

            _charmImage.sprite = charmImage;
        }

        /// <summary>
        /// The tween drives a local float from previousCount to count. Each step floors the float
        /// and compares its level with the last one seen, so the label only changes when a level is
        /// crossed. Example with goals 10, 30, 60 and counts 8 to 35: the label reads 0, then 1
        /// once the value passes 10, then 2 once it passes 30.
        /// </summary>
        public void UpdateCharmProgress(Configuration configuration, int previousCount, int count) {
            var previousCharmLevel = configuration.CharmConfiguration.GetLevel(previousCount);
            float currentCount = previousCount;
            _charmLevelText.text = previousCharmLevel.ToString();
            
            DOTween.To(() => currentCount, newCount => {
                    currentCount = newCount;
                    var newLevel = configuration.CharmConfiguration.GetLevel(Mathf.FloorToInt(newCount));
                    UpdateCharmLevel(previousCharmLevel, newLevel);
                    previousCharmLevel = newLevel;
                },
                count, DdConfiguration.Menu.Tournaments.TeamBattle.CharmProgressAnimationDuration);
        }

        private void UpdateCharmLevel(int previousLevel, int newLevel) {
            if (previousLevel == newLevel)
                return;

            _charmLevelText.text = newLevel.ToString();
        }

        private IEnumerator DismissScreen() {
            yield return new WaitForSeconds(DdConfiguration.Menu.Tournaments.TeamBattle.CharmUpgradeScreenDuration);
            Dismiss();
        }

        public class Configuration {
            public TeamBattleCharm CharmType;
            public TeamBattleCharmConfiguration CharmConfiguration;
            public int PreviousCharmCount;
            public int CharmCount;
        }
    }
}
