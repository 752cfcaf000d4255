/*
 * Backs the charm overview modal. Configure hands each of the four charm entries in a
 * Configuration to its own serialized row controller, and that controller renders the level,
 * progress and bonus. The nested classes are plain data carriers that the caller fills and passes
 * in through ShowCharmsOverviewAsyncCommand.
 */
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
 
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsOverview {

    public class CharmsOverviewRoot : ModalSceneRoot {
        [SerializeField] private CharmsRowController _dailyCharmRowController;
        [SerializeField] private CharmsRowController _roundCharmRowController;
        [SerializeField] private CharmsRowController _boostCharmRowController;
        [SerializeField] private CharmsRowController _bonusCharmRowController;
        
        public void Configure(Configuration configuration) {
            _dailyCharmRowController.Configure(configuration.DailyCharm);
            _roundCharmRowController.Configure(configuration.RoundCharm);
            _boostCharmRowController.Configure(configuration.BoostCharm);
            _bonusCharmRowController.Configure(configuration.TeamBonusCharm);
        }

        public class Configuration {
            public CharmConfiguration DailyCharm;
            public CharmConfiguration RoundCharm;
            public CharmConfiguration BoostCharm;
            public CharmConfiguration TeamBonusCharm;
        }

        /// <summary>
        /// CharmsRowController shows these values unchanged: Level over MaxLevel, ProgressCurrent
        /// over ProgressGoal, and ScoreBonus as a percentage.
        /// </summary>
        public class CharmConfiguration {
            public int Level;
            public int MaxLevel;
            public int ProgressCurrent;
            public int ProgressGoal;
            public int ScoreBonus;
        }
    }
}
