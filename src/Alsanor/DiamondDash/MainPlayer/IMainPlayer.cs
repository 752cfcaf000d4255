/*
 * Declares the main player's state: level, experience, lives, gold, coins, highscores, round
 * counts and spinning wheel inventories. It also offers lookups by resource and boost type, and
 * change signals for level, experience, week highscore and new-life time. No property has a
 * setter, so ExecuteTransaction is the member that takes new player data. Initialize and
 * MarkDirtyForSaving are separate calls from construction and from reading state.
 */
using System;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.GameResources;

namespace Alsanor.DiamondDash.MainPlayer
{
    public interface IMainPlayer
    {
        int Level { get; }
        long Experience { get; }
        IResource Lives { get; }
        IResource Gold { get; }
        IResource Coins { get; }
        /// <summary>
        /// Nullable, so it can hold no time at all; changes are announced through
        /// DateTimeOfNewLifeChangedSignal.
        /// </summary>
        DateTime? DateTimeOfNewLife { get; }
        UserAwards UserWeeklyAwards { get; }
        bool IsPayingUser { get; }
        bool ShouldShowInitialWelcomeScreen { get; }
        DateTime? LastPayingTransactionTime { get; }
        DateTime? DoubleXpEndDateTime { get; }
        /// <summary>
        /// Selects an inventory by WheelType, while the two properties below give the wood and
        /// diamond inventories with their own types.
        /// </summary>
        ISpinningWheelInventory GetSpinningWheelInventory(WheelType wheelType);
        ISpinningWheelWoodInventory SpinningWheelWoodInventory { get; }
        ISpinningWheelDiamondInventory SpinningWheelDiamondInventory { get; }
        int AllTimeHighscore { get; }
        int WeekHighscore { get; }
        int AverageScore { get; }
        int GamesCount { get; }
        int RoundsPlayedThisLevel { get; }

        IResource GetResource(ResourceType resourceType);
        IResource GetBoost(BoostType.BaseType boostBaseType);

        void Initialize();

        System.Collections.Generic.List<int> LastSelectedBoostIndices { get; }
        void ExecuteTransaction(MainPlayerModelTransaction mainPlayerModelTransaction);
        Signal<int> LevelUpSignal { get; }
        Signal<int, int> LevelChangedSignal { get; }
        /// <summary>
        /// Uses long arguments to match the long Experience value.
        /// </summary>
        Signal<long, long> ExperienceChangedSignal { get; }
        Signal<int, int> WeekHighscoreChangedSignal { get; }
        Signal<DateTime?> DateTimeOfNewLifeChangedSignal { get; }
        void MarkDirtyForSaving();
    }
}
