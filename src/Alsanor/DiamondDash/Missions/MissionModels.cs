/*
 * Defines the mission enums: difficulty, a broad kind, a specific type and the mission mode
 * status. All of them number implicitly from 0, so inserting or reordering a member changes the
 * value of every later member wherever these values are stored as numbers.
 */
namespace Alsanor.DiamondDash.Missions
{
    /// <summary>
    /// Easy is 0, Medium 1 and Hard 2; these are the keys of IMissionsManager.ActiveMissions.
    /// </summary>
    public enum MissionDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    /// <summary>
    /// Twelve kinds in alphabetical order, valued 0 to 11.
    /// </summary>
    public enum MissionKind
    {
        Earn,
        ExplodeBomb,
        ExplodeDiamonds,
        ExplodeGems,
        ExplodeGroups,
        Play,
        PlayBoosts,
        Spend,
        TriggerDiamonds,
        TriggerFire,
        Viral,
        Wheel
    }

    /// <summary>
    /// Members are grouped by subject and sorted alphabetically across the whole list, giving
    /// values 0 to 37. Inserting a name in its alphabetical place, for example before
    /// MissionCoinsEarn (8), shifts that member and every later one up by one.
    /// </summary>
    public enum MissionType
    {
        MissionBoostBombExplodeGems,
        MissionBoostBombUse,
        MissionBoostColorUse,
        MissionBoostHoleUse,
        MissionBoostSortUse,
        MissionBoostTimeGetExtraTime,
        MissionBoostTimeUse,
        MissionBoostUseFull,

        MissionCoinsEarn,
        MissionCoinsSpend,

        MissionDiamonds,
        MissionDiamondsExplodeGems,

        MissionExplodeGems,
        MissionExplodeGemsBlue,
        MissionExplodeGemsBlueRed,
        MissionExplodeGemsBlueYellow,
        MissionExplodeGemsGreen,
        MissionExplodeGemsGreenRed,
        MissionExplodeGemsGreenYellow,
        MissionExplodeGemsPurple,
        MissionExplodeGemsRed,
        MissionExplodeGemsRedYellow,
        MissionExplodeGemsYellow,

        MissionExplodeGroupsBig,
        MissionExplodeGroupsFive,
        MissionExplodeGroupsSmall,

        MissionFireMode,

        MissionLivesAsk,
        MissionLivesReceive,

        MissionPlayNoMistake,
        MissionPlayRounds,
        MissionPlayScore,
        MissionPlayTime,

        MissionSpinDiamondJackpot,
        MissionSpinWheelDiamond,
        MissionSpinWheelWood,
        MissionSpinWoodJackpot,

        MissionXpEarn
    }

    /// <summary>
    /// Runs from Locked (0) through the tutorial stages to Normal (8), so any comparison by numeric
    /// order depends on this sequence.
    /// </summary>
    public enum MissionModeStatus
    {
        MissionModeStatusLocked,
        MissionModeStatusUnlocked,
        MissionModeStatusTutorial,
        MissionModeStatusTutorialFirstRound,
        MissionModeStatusTutorialEdit,
        MissionModeStatusTutorialLast,
        MissionModeStatusTutorialLastComplete,
        MissionModeStatusSpecialLevelHint,
        MissionModeStatusNormal
    }
}
