/*
 * Resolves a tournament mode to its injected model, so callers can work through the shared
 * TournamentModel type. All three model fields are null until injection has run.
 */
using System;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.CoreGame.Services
{
    public class TournamentModelMapping
    {
        [Inject]
        private WeeklyTournamentModel _wtModel = null;

        [Inject]
        private TeamBattleModel _tbModel = null;

        [Inject]
        private GlobalTournamentModel _gtModel = null;

        public TournamentModelMapping() { }

        /// <summary>
        /// Weekly, GlobalTournament and TeamBattle each map to their own model; any other mode
        /// throws ArgumentOutOfRangeException carrying that mode.
        /// </summary>
        public TournamentModel GetModel( TournamentMode tournamentMode )
        {
            switch( tournamentMode )
            {
                case TournamentMode.Weekly:
                    return _wtModel;
                case TournamentMode.GlobalTournament:
                    return _gtModel;
                case TournamentMode.TeamBattle:
                    return _tbModel;
                default:
                    throw new ArgumentOutOfRangeException( "tournamentMode", tournamentMode, null );
            }
        }
    }
}
