/*
 * Claims the reward of the team battle whose id is sent as battle_id, and reads the reply's reward
 * object into a TeamBattleJackpot.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;

namespace Alsanor.DiamondDash.Backend.Calls.TeamBattle {
    public class TeamBattleClaimCall : BackendCall {
        public TeamBattleClaimCall(string battleId) {
            _battleId = battleId;
        }

        [JsonProperty("battle_id")] private string _battleId;

        public override string BasePath {
            get { return "/tb/claim"; }
        }

        public override bool Mergable {
            get { return false; }
        }

        public TeamBattleJackpot ParseResponse() {

            // A reward token with no child values, such as an empty object, gives an all-zero
            // jackpot instead of being deserialized. The reply must contain a reward key, because
            // the indexer yields null for a missing key and HasValues would then throw.
            if (!Response.JsonObject["reward"].HasValues) {
                return new TeamBattleJackpot(0, 0);
            }

            return Response.JsonObject["reward"].ToObject<TeamBattleJackpot>();
        }

    }
}
