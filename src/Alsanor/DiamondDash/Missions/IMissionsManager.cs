/*
 * Declares mission state: active missions keyed by difficulty, current and previous points,
 * prices, a progress tracker and a purchases manager. Other members cover round end, completing,
 * replacing and day-based replacement of missions, and the special level. MarkDirty and
 * SaveIfDirty are separate calls, so marking and saving happen at different moments. The
 * CI_-prefixed members form their own group that lists, sets, resets and signals missions.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Missions.Core;

namespace Alsanor.DiamondDash.Missions
{
    public interface IMissionsManager
    {
        /// <summary>
        /// The dictionary key allows at most one active mission per MissionDifficulty, so at most
        /// three with the current enum.
        /// </summary>
        Dictionary<MissionDifficulty, MissionModel> ActiveMissions { get; }
        int PreviousPoints { get; }
        int Points { get; }
        bool IsSpecialLevelUnlocked { get; }
        MissionPrices Prices { get; }
        MissionProgressTracker ProgressTracker { get; }
        IMissionPurchasesManager PurchasesManager { get; }
        Signal<MissionModel> MissionChanged { get; }

        void Initialize();
        bool IsFeatureUnlocked();
        void CompleteActiveMission(MissionModel missionModel);
        void OnRoundEnded();
        void MarkDirty();
        void SaveIfDirty();
        MissionModel ReplaceActiveMissionWithNewMission(MissionModel missionModel);
        void ReplaceActiveCompletedMissionsIfDayPassed();
        void SynchronizePreviousAnimationCounters();
        void SpecialLevelPlayed();
        GameMode CurrentSpecialLevel();
        List<MissionModel> CI_GetMissionsWithDiff(MissionDifficulty difficulty);
        void CI_SetMission(MissionModel mission, bool state);
        void CI_Reset(MissionModel mission);
        Signal<MissionModel> CI_MissionActivated { get; }
    }
}
