/*
 * Reward table per league, indexed by zero-based finishing position, with each position holding a
 * list of rewards; it is serialized with the model's cache through the private field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GlobalTournamentRewards
    {
        //Relegated and Castaway rewards are same and not defined in the structure
        [JsonProperty]
        private readonly Dictionary<GlobalTournamentLeague, List<List<GlobalTournamentSetupCall.BackendResponse.Reward>>> _rewardsConfig;
       
        public GlobalTournamentRewards(Dictionary<GlobalTournamentLeague, List<List<GlobalTournamentSetupCall.BackendResponse.Reward>>> rewardsConfig)
        {
            _rewardsConfig = rewardsConfig;
        }

        /// <summary>
        /// True when the league has a reward list for the position, e.g. 5 lists cover positions 0
        /// to 4.
        /// </summary>
        public bool HasRewardsForPosition(GlobalTournamentLeague league, int position)
        {
            return _rewardsConfig[league].Count > position;
        }
        
        /// <summary>
        /// Throws when the league is missing or the position is out of range; callers pass the
        /// ranking minus one.
        /// </summary>
        public List<GlobalTournamentSetupCall.BackendResponse.Reward> GetRewardsForPosition(GlobalTournamentLeague league,int position)
        {
            return _rewardsConfig[league][position];
        }

        public List<List<GlobalTournamentSetupCall.BackendResponse.Reward>> GetRewardsForLeague(GlobalTournamentLeague league)
        {
	        return _rewardsConfig[league];
        }
    }
}
