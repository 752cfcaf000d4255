/*
 * Starts a global tournament round on /gt/start_round, handing the used boosts and a fixed true
 * flag to the shared start-of-round base.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.Backend.Calls.GlobalTournament {
    public class GlobalTournamentStartOfRoundCall : BaseStartOfRoundCall {
		public GlobalTournamentStartOfRoundCall(List<BoostType> usedBoosts) : base(usedBoosts, true) {}

		public override string BasePath { get { return "/gt/start_round"; } }
	}
}
