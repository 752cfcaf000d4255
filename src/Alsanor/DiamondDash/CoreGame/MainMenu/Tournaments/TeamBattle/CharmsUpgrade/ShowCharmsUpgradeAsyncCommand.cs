/*
 * Shows charm upgrade modals one after another. ShowUpgradedCharmsAsyncCommand walks the Daily,
 * Round and Boost charms in that order. For each one it asks ShouldShowCharmUpgrade whether the
 * main player's count has reached a higher level than the count the caller supplied, and if so it
 * runs ShowCharmUpgradeAsyncCommand and waits for it before moving on.
 * ShowCharmUpgradeAsyncCommand loads the CharmsUpgradeRoot modal, configures it and shows it. The
 * caller's dictionary is updated in place with each count just shown.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsUpgrade {
    public class ShowCharmUpgradeAsyncCommand : BaseAsyncCommand {
        
        public Coroutine ExecuteAsync(CharmsUpgradeRoot.Configuration configuration) {
            return StartCoroutine(Run(configuration));
        }
        
        private IEnumerator Run(CharmsUpgradeRoot.Configuration configuration) {
            var command = CommandFactory.Get<LoadModalSceneCommand<CharmsUpgradeRoot>>();
            yield return command.ExecuteAsync();
            
            var charmsUpgradeRoot = command.LoadedSceneRoot;

            charmsUpgradeRoot.Configure(configuration);
            
            yield return command.ShowModal();
        }
    }

    public class ShowUpgradedCharmsAsyncCommand : BaseAsyncCommand {

        [Inject]
        private TeamBattleModel _tbModel;

        [Inject]
        private TeamBattleConfiguration _tbConfiguration;
        
        public Coroutine ExecuteAsync(Dictionary<TeamBattleCharm, int> previousCharmsCount) {
            return StartCoroutine(Run(previousCharmsCount));
        }

        public IEnumerator Run(Dictionary<TeamBattleCharm, int> previousCharmsCount) {
            // Without a main player there are no counts to compare, so no modal is shown.
            var mainPlayer = _tbModel.GetMainPlayer();
            if (mainPlayer == null) {
                Debug.LogWarning("mainPlayer is null!");
                yield break;
            }

            var charmsList = new List<TeamBattleCharm> {TeamBattleCharm.Daily, TeamBattleCharm.Round, TeamBattleCharm.Boost};

            for (var i = 0; i < charmsList.Count; i++) {
                var charmType = charmsList[i];
                if (ShouldShowCharmUpgrade(_tbModel, _tbConfiguration, charmType, previousCharmsCount)) {
                    var configuration = new CharmsUpgradeRoot.Configuration() {
                        CharmType = charmType,
                        CharmConfiguration = _tbConfiguration.CharmConfigurations[charmType],
                        CharmCount = mainPlayer.GetCharmsCount(charmType),
                        PreviousCharmCount = previousCharmsCount.ContainsKey(charmType) ? previousCharmsCount[charmType] : 0
                    };
                    yield return CommandFactory
                        .Get<ShowCharmUpgradeAsyncCommand>()
                        .ExecuteAsync(configuration);

                    // Writing the current count back means a later call with the same dictionary
                    // will not show this upgrade again.
                    previousCharmsCount[charmType] = mainPlayer.GetCharmsCount(charmType);
                }
            }
            
            yield return null;
        }

        /// <summary>
        /// Returns true only when the level rose, the count changed and at least one of the two
        /// counts is below the highest goal. With goals 10, 30, 60: going from 8 to 12 moves from
        /// level 0 to 1 and returns true, going from 5 to 9 stays at level 0 and returns false, and
        /// going from 60 to 70 stays at the top level and returns false. The dictionary must hold
        /// charmType, since it is read with the indexer.
        /// </summary>
        public static bool ShouldShowCharmUpgrade(TeamBattleModel tbModel, TeamBattleConfiguration tbConfiguration, TeamBattleCharm charmType, Dictionary<TeamBattleCharm, int> previousCharmsCount) {
            var showCharmUpgradeScreen = false;

            var mainPlayer = tbModel.GetMainPlayer();
            var charmConfiguration = tbConfiguration.CharmConfigurations[charmType];

            var charmCount = mainPlayer.GetCharmsCount(charmType);
            var previousCharmCount = previousCharmsCount[charmType];
            var maxCount = charmConfiguration.GetMaxCount();
            var previousCharmLevel = charmConfiguration.GetLevel(previousCharmCount);
            var charmLevel = charmConfiguration.GetLevel(charmCount);

            var isLevelGreater = previousCharmLevel < charmLevel;
            var isLevelNotMaxedOut = previousCharmCount < maxCount || charmCount < maxCount;
            var isCountChanged = previousCharmCount != charmCount;
            
            if (isLevelGreater && isLevelNotMaxedOut && isCountChanged) {
                showCharmUpgradeScreen = true;
            }

            return showCharmUpgradeScreen;
        }
    }
}
