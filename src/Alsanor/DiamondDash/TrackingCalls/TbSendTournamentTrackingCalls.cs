/*
 * Supplies team-battle values to the shared tournament tracking flow. Setup reads the main
 * player's team colour. When there is one, it replaces the cached list with GetSortedPlayers for
 * that colour, and the score gaps are measured within that list. When there is no colour, the list
 * keeps what it held before, which starts out empty. The gap methods give "NULL" when the main
 * player is not in the list. FillSpecific adds the team's total score as a string.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.TrackingCalls
{
  public class TbSendTournamentTrackingCalls : SendTournamentTrackingCalls
  {
    [Inject]
    private TeamBattleModel _tbModel;

    /// <summary>
    /// Starts out empty, so the gap methods give "NULL" instead of failing when Setup has never
    /// found a team colour.
    /// </summary>
    private List<TeamBattlePlayer> _sortedPlayers = new List<TeamBattlePlayer>();

    protected override void Setup()
    {
      var teamColor = _tbModel.GetMainPlayerTeamColor();
      if (teamColor != null)
      {
        // Only replaced when a colour exists. Otherwise the list from an earlier Setup stays in
        // use.
        _sortedPlayers = _tbModel.GetSortedPlayers(teamColor.Value);
      }
    }

    protected override TournamentMode GetMode()
    {
      return TournamentMode.TeamBattle;
    }

    protected override void FillSpecific(Dictionary<string, object> trackingData)
    {
      var teamColor = _tbModel.GetMainPlayerTeamColor();
      if (teamColor != null)
      {
        // Written only when the main player has a team colour. Without one, the "tb_total_score"
        // key is absent from the payload.
        trackingData["tb_total_score"] = _tbModel.GetTeam(teamColor.Value).GetScore().ToString();
      }
    }

    protected override TournamentModel GetModel()
    {
      return _tbModel;
    }

    protected override int GetTournamentType()
    {
      return 2;
    }

    protected override string GetTournamentName()
    {
      return "tb";
    }

    protected override string GetTournamentId()
    {
      return string.IsNullOrEmpty(_tbModel.BattleId) ? "NULL" : _tbModel.BattleId;
    }

    protected override string GetTournamentCategory()
    {
      // Team battles have no category here, so the value is always "NULL".
      return "NULL";
    }

    protected override string GetCurrentScore()
    {
      return _tbModel.GetMainPlayer() == null ? "NULL" : _tbModel.GetMainPlayer().Highscore.ToString();
    }

    protected override string GetScoreDiffUp()
    {
      var mainIndex = _sortedPlayers.FindIndex(p => p.IsMainPlayer(FacebookManager));
      // -1 (not found) or 0 (first entry) gives "NULL", because nobody stands before the main
      // player.
      if (mainIndex <= 0)
      {
        return "NULL";
      }
      // The highscore of the entry before minus the main player's own. For example, 900 and 750
      // give "150".
      return (_sortedPlayers[mainIndex - 1].Highscore - _sortedPlayers[mainIndex].Highscore).ToString();
    }

    protected override string GetScoreDiffDown()
    {
      var mainIndex = _sortedPlayers.FindIndex(p => p.IsMainPlayer(FacebookManager));
      // Gives "NULL" when the main player is missing or is the last entry in the list.
      if (mainIndex < 0 || mainIndex >= _sortedPlayers.Count - 1)
      {
        return "NULL";
      }
      return (_sortedPlayers[mainIndex].Highscore - _sortedPlayers[mainIndex + 1].Highscore).ToString();
    }
  }
}
