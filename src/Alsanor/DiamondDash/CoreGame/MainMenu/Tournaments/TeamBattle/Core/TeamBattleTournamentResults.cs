/*
 * End-of-tournament data passed from the model to the end screen: team scores, winner color,
 * jackpots and the main player's outcome.
 */
using System.Collections.Generic;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core
{
    public class TeamBattleTournamentResults
    {
        public TeamBattleJackpot UserJackpot;
        public TeamBattleJackpot TotalJackpot;
        public Dictionary<TeamBattleTeam.Color, int> TeamScores;
        public TeamBattleTeam.Color WinningTeamColor;
        public bool HasMainPlayerWon;
    }
}
