/*
 * Base for weekly tournament table cells. It stores the scene root and row index given to
 * Configure, so subclasses can reach root services before receiving data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament {
    public abstract class WeeklyBaseCellController : NewBaseCellController {
        protected WeeklyTournamentRoot WeeklyTournamentRoot;
        protected int Row;

        public virtual void Configure(WeeklyTournamentRoot weeklyTournamentRoot, int row) {
            WeeklyTournamentRoot = weeklyTournamentRoot;
            Row = row;
        }
    }
}
