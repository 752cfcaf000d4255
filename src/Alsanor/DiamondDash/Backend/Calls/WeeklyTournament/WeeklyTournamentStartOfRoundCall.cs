/*
 * Sends a start-of-round request to "/game/start_round", passing the used boosts and the
 * lives-subtraction flag unchanged to BaseStartOfRoundCall.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Models;


namespace Alsanor.DiamondDash.Backend.Calls.WeeklyTournament
{
    public class WeeklyTournamentStartOfRoundCall : BaseStartOfRoundCall
    {
        public WeeklyTournamentStartOfRoundCall(List<BoostType> usedBoosts, bool shouldSubtractLives) : base(usedBoosts, shouldSubtractLives)
        {
            
        }

        public override string BasePath
        {
            get { return "/game/start_round"; }
        }
    }
}
