/*
 * Defines the global tournament model contract: signals for model changes and tournament end, the
 * main player model, rewards and a nullable league, plus queries for state, remaining time and
 * minimum requirements. Backend refreshes and qualification requests return Unity Coroutines, and
 * the main player's country and profile image are updated through a separate method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;

public interface IGlobalTournamentModel
{
    Signal ModelChangedSignal { get; }
    Signal TournamentEndedSignal { get; }
    GlobalTournamentPlayerModel MainPlayerGtModel { get; }
    GlobalTournamentRewards GlobalTournamentRewards { get; }
    /// <summary>
    /// Nullable, so callers must handle the no-league case before using the value.
    /// </summary>
    GlobalTournamentLeague? League { get; }
    bool IsTutorialTapPlayerProfileShown { get; }
    void Initialize();
    GlobalTournamentModel.GtState GetState();
    TimeSpan GetRemainingTime();
    bool MeetsMinimumRequirements();
    List<GlobalTournamentPlayerModel> GetAllSortedPlayerModels();
    GlobalTournamentModel.Result GetEndOfTournamentResultStatus();
    List<GlobalTournamentSetupCall.BackendResponse.Reward> GetRewardsAndResetTournament();
    /// <summary>
    /// Returns a Unity Coroutine, so a caller can yield on it to wait until the refresh finishes.
    /// </summary>
    Coroutine RefreshFromBackend();
    bool NeedsQualificationBeforeEoR();
    /// <summary>
    /// Takes the score to qualify with and returns a Coroutine that callers can yield on.
    /// </summary>
    Coroutine RequestQualification(int score);
    void UpdateScoreFromBackend(int score);
    bool ShouldShowJustUnlocked();
    void OnJustUnlockedShown();
    void UpdateMainPlayerProfile(string country, ProfileImage profileImage);
    void OnTutorialTapPlayerProfileShown();
}
