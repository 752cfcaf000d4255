/*
 * Reports the game's statistics to the metagame's mission progress tracker. OnLevelInitialized
 * fetches that tracker once, and only when the missions feature is unlocked. Quitting, restarting
 * and finishing each call TrackProgress, which reads the shared statistics model, the level config
 * and the elapsed time. Reporting happens only in the CountScore mode.
 */
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Missions.Core;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking {
    public class IngameMissionProgressTracker : Feature {
        #region Injected Dependencies
        [Inject] IngameStatisticsTracker _ingameStatisticsTracker;
        [Inject] LevelConfigModel _config;
        [Inject] TimeBasedObjectiveSystem _timeSystem;
        #endregion Injected Dependencies

        /// <summary>
        /// Stays null when missions are locked or before OnLevelInitialized has run, which turns
        /// every TrackProgress call into a no-op.
        /// </summary>
        MissionProgressTracker _missionProgressTracker;

        public void OnLevelInitialized() {
            IMissionsManager missionsManager = IngameRoot.MetagameInjector.GetInstance<IMissionsManager>();

            if (missionsManager.IsFeatureUnlocked()) {
                _missionProgressTracker = missionsManager.ProgressTracker;
            }
        }

        /// <summary>
        /// Quit, restart and finish all report the same way, so each report holds the totals
        /// reached at that moment.
        /// </summary>
        public void OnGameQuit() {
            TrackProgress();
        }

        public void OnGameRestarted() {
            TrackProgress();
        }

        public void OnGameHasFinished() {
            TrackProgress();
        }

        void TrackProgress() {
            if (_missionProgressTracker == null) {
                return;
            }

            if (_config.MetagameConfiguration.Mode != GameMode.CountScore) {
                return;
            }

            // The five color lookups use the indexer, which relies on IngameStatisticsTracker
            // seeding all five colors in its constructor; a missing key would throw.
            var stats = _ingameStatisticsTracker.Model;
            var blue = stats.GemsRemoved[EntityColor.Blue];
            var yellow = stats.GemsRemoved[EntityColor.Yellow];
            var purple = stats.GemsRemoved[EntityColor.Purple];
            var red = stats.GemsRemoved[EntityColor.Red];
            var green = stats.GemsRemoved[EntityColor.Green];

            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGems, stats.TotalGemsRemoved);
            // Group buckets come from IngameStatisticsTracker: under 5 gems, exactly 5 gems, and
            // more than 8 gems, with magnet extras counted.
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGroupsSmall, stats.SmallGroupsDissolved);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGroupsFive, stats.FiveGroupsDissolved);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGroupsBig, stats.BigGroupsDissolved);
            // Boost missions count activations recorded by OnBoostClicked, not gems removed; the
            // sort boost mission reads the super cube count.
            _missionProgressTracker.TrackProgress(MissionType.MissionBoostBombUse, stats.BombsDissolved);
            _missionProgressTracker.TrackProgress(MissionType.MissionBoostTimeUse, stats.TimeDissolved);
            _missionProgressTracker.TrackProgress(MissionType.MissionBoostColorUse, stats.ColorsDissolved);
            _missionProgressTracker.TrackProgress(MissionType.MissionBoostSortUse, stats.SuperCubesDissolved);
            _missionProgressTracker.TrackProgress(MissionType.MissionBoostHoleUse, stats.BlackHolesDissolved);

            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsRed, red);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsBlue, blue);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsGreen, green);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsYellow, yellow);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsPurple, purple);

            // An ordered pair counts a group of the first color directly followed by a group of
            // the second, for example blue then red for BlueRed.
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsBlueRed, stats.GemsRemovedOrderedBlueRed);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsBlueYellow, stats.GemsRemovedOrderedBlueYellow);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsRedYellow, stats.GemsRemovedOrderedRedYellow);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsGreenRed, stats.GemsRemovedOrderedGreenRed);
            _missionProgressTracker.TrackProgress(MissionType.MissionExplodeGemsGreenYellow, stats.GemsRemovedOrderedGreenYellow);

            // Counts gems removed by bombs, summed from OnBoostDissolvedGems.
            _missionProgressTracker.TrackProgress(MissionType.MissionBoostBombExplodeGems, stats.BombsDissolvedGemCount);
            // Each time boost counts as TimeBoostBonus seconds of extra time, which is 2 as a
            // whole number.
            _missionProgressTracker.TrackProgress(MissionType.MissionBoostTimeGetExtraTime, stats.TimeDissolved * System.Convert.ToInt32(DdConfiguration.InGame.TimeBoostBonus));

            // Reported as 1 for a game without an invalid group and 0 otherwise.
            _missionProgressTracker.TrackProgress(MissionType.MissionPlayNoMistake, stats.MisplayDetected ? 0 : 1);

            _missionProgressTracker.TrackProgress(MissionType.MissionFireMode, stats.FireModeActivations);

            // Diamond counts sum all five diamond kinds, with triple fire diamonds included under
            // magic.
            _missionProgressTracker.TrackProgress(MissionType.MissionDiamonds, stats.GetDissolvedDiamonds());
            _missionProgressTracker.TrackProgress(MissionType.MissionDiamondsExplodeGems, stats.GetDissolvedGemCountByDiamonds());
            _missionProgressTracker.TrackProgress(MissionType.MissionPlayTime, _timeSystem.Time.TimePassedInSeconds);

            // Each report counts as one played round.
            _missionProgressTracker.TrackProgress(MissionType.MissionPlayRounds, 1);
        }
    }
}
