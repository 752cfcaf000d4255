/*
 * Static helpers that turn game events into analytics events: missions, spends, resource increases
 * ("inc"), boost use and life requests. The reward helpers for the spinner, the global tournament
 * end and the team battle jackpot all pass through TrackResourceIncrease. That method lower-cases
 * the resource name and sends one "inc" event per reward. Missing mission data is reported as
 * "NULL", and the tournament reward helpers skip null input without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using static Alsanor.DiamondDash.Backend.Calls.MissionEoRCall;
using static Alsanor.DiamondDash.CoreGame.Models.BoostType;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;

namespace Alsanor.DiamondDash.TrackingCalls
{
  using Tracking = Alsanor.Tracking.Tracking;

  public static class TrackingCalls
  {
    /// <summary>
    /// With no mission model, only "action" carries a real value and every other field is "NULL".
    /// </summary>
    public static void TrackMission(string action, MissionModel missionModel = null)
    {
      var missionParams = new Dictionary<string, object>
      {
        {"action", action},
        {"id", missionModel != null ? missionModel.Id : "NULL"},
        {"progress", missionModel != null ? missionModel.Progress.ToString().ToLower() : "NULL"},
        {"kind", missionModel != null ? missionModel.MissionConfigModel.Kind.ToString().ToLower() : "NULL"},
        {"goal", missionModel != null ? missionModel.MissionConfigModel.Goal.ToString().ToLower() : "NULL"},
        {"type", missionModel != null ? missionModel.MissionConfigModel.Type.ToString().ToLower() : "NULL"}
      };

      Tracking.Track("mission", missionParams);
    }

    public static void TrackSpin(IMainPlayer mainPlayer, RewardsDelta rewardsDelta, WheelType wheelType)
    {
      // Sends one "inc" event per reward entry, using the lower-cased wheel type as the
      // transaction id.
      foreach (var kvp in rewardsDelta.ToDictionary())
      {
        TrackResourceIncrease("spinner", "reward", kvp.Key, kvp.Value, wheelType.ToString().ToLower());
      }
    }

    public static void TrackGtEot(List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards)
    {
      if (rewards != null)
      {
        foreach (var reward in rewards)
        {
          // Rewards that are null or have no type are skipped. The others use the persisted round
          // id from the round tracker as the transaction id.
          if (reward != null && reward.Type.HasValue)
          {
            TrackResourceIncrease("eot", "gt", reward.Type.Value.ToString().ToLower(), reward.Amount,
              Tracking.roundTracker.PersistentRoundData.data.roundId);
          }
        }
      }
    }

    public static void TrackTbEotClaim(TeamBattleJackpot jackpot)
    {
      if (jackpot != null)
      {
        // Only positive amounts are reported. A jackpot with 50 coins and 0 gold produces a single
        // coins event.
        if (jackpot.Coins > 0)
        {
          TrackResourceIncrease("eot", "tb", ResourceType.Coins, jackpot.Coins,
            Tracking.roundTracker.PersistentRoundData.data.roundId);
        }

        if (jackpot.Gold > 0)
        {
          TrackResourceIncrease("eot", "tb", ResourceType.Gold, jackpot.Gold,
            Tracking.roundTracker.PersistentRoundData.data.roundId);
        }
      }
    }

    /// <summary>
    /// The item type, the item id and the currency name are all sent lower-cased, while the
    /// quantity and price are sent unchanged.
    /// </summary>
    public static void TrackSpend(string itemType, string itemId, int quantity, ResourceType currency, int price)
    {
      var missionParams = new Dictionary<string, object>
      {
        {"itype", itemType.ToLower()},
        {"itemid", itemId.ToLower()},
        {"qt", quantity},
        {"currency", currency.ToString().ToLower()},
        {"price", price},
      };

      Tracking.Track("spend", missionParams);
    }

    /// <summary>
    /// Converts the enum to its lower-cased name and delegates to the string overload.
    /// </summary>
    public static void TrackResourceIncrease(string source, string category, ResourceType resource, int quantity, string transactionId)
    {
      TrackResourceIncrease(source, category, resource.ToString().ToLower(), quantity, transactionId);
    }

    public static void TrackResourceIncrease(string source, string category, string resourceName, int quantity, string transactionId)
    {
      var missionParams = new Dictionary<string, object>
      {
        {"category", category},
        {"isource", source},
        {"currency", resourceName.ToLower()},
        {"quantity", quantity},
        {"tid", transactionId}
      };

      Tracking.Track("inc", missionParams);
    }

    public static void TrackBoostUsage(BaseType boostBaseType)
    {
      var missionParams = new Dictionary<string, object>
      {
        {"type", boostBaseType.ToString().ToLower()}
      };

      Tracking.Track("boost", missionParams);
    }

    public static void TrackRequestSend(LifeRequestType requestType, List<string> userIds)
    {
      // Any request type other than the two checked below is sent as "hsl_rqs_lives".
      var type = "hsl_rqs_lives";

      if (requestType == LifeRequestType.AskForLife)
      {
        type = "inbox_rqs_lives";
      }

      if (requestType == LifeRequestType.SendResponseLife)
      {
        type = "response_rqs_lives";
      }

      // The ids are joined with commas and the count is sent as text. For example, ["a","b"] gives
      // "a,b" and "2".
      var missionParams = new Dictionary<string, object>
      {
        {"type", type},
        {"user_ids", string.Join(",", userIds.ToArray())},
        {"num_sent", userIds.Count.ToString()},
      };

      Tracking.Track("rqs", missionParams);
    }
  }
}
