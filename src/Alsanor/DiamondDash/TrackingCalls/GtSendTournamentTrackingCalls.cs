/*
 * Supplies the global-tournament values that the shared tournament tracking flow asks for. The
 * base class calls Setup before reading anything, and Setup takes one sorted snapshot of all
 * players from the injected model. The other overrides then read the league id, the league, the
 * main player's score and the score gaps to the players next to the main player in that snapshot.
 * A missing id, league, main player or neighbour is reported as the string "NULL" instead of being
 * left out.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.TrackingCalls
{
  public class GtSendTournamentTrackingCalls : SendTournamentTrackingCalls
  {
    [Inject]
    private GlobalTournamentModel _model;

    /// <summary>
    /// Player list captured by Setup. The score-gap methods read it, so Setup has to run before
    /// them in each send.
    /// </summary>
    private List<GlobalTournamentPlayerModel> _sortedPlayers;

    protected override void Setup()
    {
      _sortedPlayers = _model.GetAllSortedPlayerModels();
    }

    protected override void FillSpecific(Dictionary<string, object> trackingData) {}

    protected override TournamentMode GetMode()
    {
      return TournamentMode.GlobalTournament;
    }

    protected override TournamentModel GetModel()
    {
      return _model;
    }

    protected override int GetTournamentType()
    {
      return 1;
    }

    protected override string GetTournamentName()
    {
      return "gt";
    }

    protected override string GetTournamentId()
    {
      return string.IsNullOrEmpty(_model.LeagueId) ? "NULL" : _model.LeagueId;
    }

    protected override string GetTournamentCategory()
    {
      return _model.League == null ? "NULL" : _model.League.ToString();
    }

    protected override string GetCurrentScore()
    {
      return _model.MainPlayerGtModel == null ? "NULL" : _model.MainPlayerGtModel.BackendUserData.Score.ToString();
    }

    protected override string GetScoreDiffUp()
    {
      var mainIndex = _sortedPlayers.FindIndex(p => p.IsMainPlayer(FacebookManager));
      // FindIndex returns -1 when the main player is not in the list, and 0 means there is nobody
      // before them. Both cases give "NULL".
      if (mainIndex <= 0)
      {
        return "NULL";
      }
      // The score of the entry just before the main player minus the main player's own score. For
      // example, 500 before and 420 for the main player gives "80".
      return (_sortedPlayers[mainIndex - 1].BackendUserData.Score - _sortedPlayers[mainIndex].BackendUserData.Score).ToString();
    }

    protected override string GetScoreDiffDown()
    {
      var mainIndex = _sortedPlayers.FindIndex(p => p.IsMainPlayer(FacebookManager));
      // Gives "NULL" when the main player is missing or is the last entry, because then there is
      // nobody after them to compare with.
      if (mainIndex < 0 || mainIndex >= _sortedPlayers.Count - 1)
      {
        return "NULL";
      }
      return (_sortedPlayers[mainIndex].BackendUserData.Score - _sortedPlayers[mainIndex + 1].BackendUserData.Score).ToString();
    }
  }
}
