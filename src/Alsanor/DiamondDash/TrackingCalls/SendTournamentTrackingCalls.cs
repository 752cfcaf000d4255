/*
 * Builds the tournament analytics payloads for the end of a round and the end of a tournament, and
 * leaves the mode-specific values to subclasses through abstract hooks. Each send first calls
 * Setup so a subclass can cache data that its later hooks read. It then writes the common keys,
 * the subclass keys and the phase keys into one dictionary. End of round passes the dictionary to
 * the round tracker coroutine together with the round score. End of tournament sends it as an
 * "eot" event, and filling that payload also resets all spend counters in TournamentTracking.
 */
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using static Alsanor.DiamondDash.CoreGame.Models.BoostType;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.Tracking;

namespace Alsanor.DiamondDash.TrackingCalls
{
  using Tracking = Alsanor.Tracking.Tracking;

  /// <summary>
  /// Base command for tournament tracking. Subclasses only answer the hook questions, while this
  /// class fixes the key names and the order in which they are filled.
  /// </summary>
  public abstract class SendTournamentTrackingCalls : BaseCommand
  {
    [Inject]
    protected IFacebookManager FacebookManager;

    [Inject]
    protected TournamentTracking TournamentTracking;

    [Inject]
    protected CoroutineRunner CoroutineRunner;

    /// <summary>
    /// Called at the start of SendEoR and SendEoT, before any other hook. SendSoR does not call it.
    /// </summary>
    protected abstract void Setup();
    protected abstract TournamentMode GetMode();
    protected abstract TournamentModel GetModel();
    protected abstract int GetTournamentType();
    protected abstract string GetTournamentName();
    protected abstract string GetTournamentId();
    protected abstract string GetTournamentCategory();
    protected abstract string GetCurrentScore();
    protected abstract string GetScoreDiffUp();
    protected abstract string GetScoreDiffDown();
    protected abstract void FillSpecific(Dictionary<string, object> trackingData);

    /// <summary>
    /// Only starts the round tracker's start-of-round coroutine. No tournament data is gathered
    /// here.
    /// </summary>
    public void SendSoR()
    {
      CoroutineRunner.StartCoroutine(Tracking.roundTracker.TrackStartOfRound());
    }

    public void SendEoR(IngameStatisticsModel statisticsModel)
    {
      Setup();

      var trackingData = new Dictionary<string, object>();
      var model = GetModel();

      FillCommon(model, trackingData);
      // Keys written later replace earlier ones with the same name. Common keys can therefore be
      // replaced by subclass keys, and both can be replaced by the phase keys.
      FillSpecific(trackingData);
      FillCommonEoR(statisticsModel, model, trackingData);

      // The round is reported with ScoreWithLevelBonus as its score and RoundWon as its outcome.
      // The dictionary built above is passed along as extra data.
      CoroutineRunner.StartCoroutine(Tracking.roundTracker.TrackEndOfRound(0, "default", statisticsModel.ScoreWithLevelBonus, RoundTracker.RoundOutcome.RoundWon, trackingData));
    }

    public void SendEoT(TournamentMode tournamentMode)
    {
      Setup();

      var trackingData = new Dictionary<string, object>();
      var model = GetModel();

      FillCommon(model, trackingData);
      FillSpecific(trackingData);
      // This has to be the last step that reads TournamentTracking, because FillCommonEoT ends by
      // resetting all its counters.
      FillCommonEoT(tournamentMode, model, trackingData);

      Tracking.Track("eot", trackingData);
    }

    protected void FillCommon(TournamentModel model, Dictionary<string, object> trackingData)
    {
      trackingData["tournament_type"] = GetTournamentType();
      trackingData["tournament_name"] = GetTournamentName();
      trackingData["tournament_id"] = GetTournamentId();
      trackingData["tn_category"] = GetTournamentCategory();
    }

    protected void FillCommonEoR(IngameStatisticsModel statisticsModel, TournamentModel model, Dictionary<string, object> trackingData)
    {
      var remainingTime = model.GetRemainingTime();
      // The result always holds all five boost types, either from the stored per-mode dictionary
      // or from a fresh zeroed one. That is why the indexers below cannot miss a key.
      var boostsSpent = TournamentTracking.GetSpentBoostsTournament(statisticsModel.GameConfigurationModel.TournamentMode);

      trackingData["tn_end_date"] = GetTournamentEndDate(model);
      // A missing remaining time is sent as -1. Otherwise the seconds are rounded to the nearest
      // integer by Convert.ToInt32, so 3599.6 s becomes 3600.
      trackingData["tn_remaining_time"] = remainingTime == null ? -1 : Convert.ToInt32(remainingTime.Value.TotalSeconds);
      trackingData["tn_rank_pit"] = model.GetMainPlayerRank();
      // Always sent as "NULL", whatever the mode.
      trackingData["tn_net_rank"] = "NULL";
      trackingData["tn_max_score_pit"] = GetCurrentScore();
      trackingData["tn_score_diff_up_pit"] = GetScoreDiffUp();
      trackingData["tn_score_diff_down_pit"] = GetScoreDiffDown();
      trackingData["tn_gold_spent_pit"] = TournamentTracking.GetSpentCurrencyRound(ResourceType.Gold, statisticsModel.GameConfigurationModel.TournamentMode);
      trackingData["tn_coins_spent_pit"] = TournamentTracking.GetSpentCurrencyRound(ResourceType.Coins, statisticsModel.GameConfigurationModel.TournamentMode);
      trackingData["tn_bomb_spent_pit"] = boostsSpent[BaseType.MysticBomb];
      trackingData["tn_time_spent_pit"] = boostsSpent[BaseType.TimeBonus];
      trackingData["tn_color_spent_pit"] = boostsSpent[BaseType.ColorSplash];
      trackingData["tn_hole_spent_pit"] = boostsSpent[BaseType.BlackHole];
      trackingData["tn_sort_spent_pit"] = boostsSpent[BaseType.SuperCube];
      trackingData["lucky_game"] = statisticsModel.GameConfigurationModel.IsLuckyGame;
      trackingData["xp"] = statisticsModel.TotalExperience;
      trackingData["net_coins"] = statisticsModel.ObtainedCoins;
      trackingData["blackhole"] = statisticsModel.BlackHolesDissolved;
      trackingData["color"] = statisticsModel.ColorsDissolved;
      trackingData["time"] = statisticsModel.TimeDissolved;
      trackingData["sort"] = statisticsModel.SuperCubesDissolved;
      trackingData["bomb"] = statisticsModel.BombsDissolved;
      trackingData["crshdGems"] = statisticsModel.TotalGemsRemoved;
      trackingData["diamond"] = statisticsModel.GetDissolvedDiamonds();
      trackingData["firemode"] = statisticsModel.FireModeActivations;
      trackingData["lucky_gem"] = statisticsModel.LuckyGemsDissolved;
    }

    protected void FillCommonEoT(TournamentMode tournamentMode, TournamentModel model, Dictionary<string, object> trackingData)
    {
      var boostsSpent = TournamentTracking.GetSpentBoostsTournament(tournamentMode);

      trackingData["tn_max_score_final"] = GetCurrentScore();
      trackingData["tn_rank_final"] = model.GetMainPlayerRank();
      trackingData["tn_score_diff_up_final"] = GetScoreDiffUp();
      trackingData["tn_score_diff_down_final"] = GetScoreDiffDown();
      // Rounds played are looked up by the subclass's own GetMode value. The spend counters use
      // the tournamentMode argument.
      trackingData["tn_total_nb_rounds_played"] = TournamentTracking.GetRoundsPlayed(GetMode());
      trackingData["tn_gold_spent_final"] = TournamentTracking.GetSpentCurrencyTournament(ResourceType.Gold, tournamentMode);
      trackingData["tn_coins_spent_final"] = TournamentTracking.GetSpentCurrencyTournament(ResourceType.Coins, tournamentMode);
      trackingData["tn_bomb_spent_final"] = boostsSpent[BaseType.MysticBomb];
      trackingData["tn_time_spent_final"] = boostsSpent[BaseType.TimeBonus];
      trackingData["tn_color_spent_final"] = boostsSpent[BaseType.ColorSplash];
      trackingData["tn_hole_spent_final"] = boostsSpent[BaseType.BlackHole];
      trackingData["tn_sort_spent_final"] = boostsSpent[BaseType.SuperCube];

      // Clears the counters in memory and in the stored copy.
      TournamentTracking.ResetAll();
    }
    
    /// <summary>
    /// Returns either a DateTime or the string "NULL". That is why the return type is object. An
    /// unset date (DateTime.MinValue, which is also the default) becomes "NULL".
    /// </summary>
    private object GetTournamentEndDate(TournamentModel model)
    {
      var endOfTournamentDate = model.GetEndOfTournamentDate();
      if (endOfTournamentDate == default(DateTime) ||
          endOfTournamentDate.Equals(DateTime.MinValue))
      {
        return "NULL";
      }

      return endOfTournamentDate;
    }
  }
}
