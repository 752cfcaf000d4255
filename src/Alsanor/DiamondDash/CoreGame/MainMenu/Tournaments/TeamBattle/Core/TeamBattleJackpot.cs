/*
 * Holds jackpot amounts serialized as gold and coins. Equals compares both values, and Won counts
 * as a win only when Gold is positive, whatever Coins holds.
 */
using Newtonsoft.Json;
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core {
    public class TeamBattleJackpot {
        [JsonProperty("gold")]
        public int Gold;
        [JsonProperty("coins")]
        public int Coins;

        public TeamBattleJackpot(int gold, int coins) {
            Gold = gold;
            Coins = coins;
        }

        public bool Equals(TeamBattleJackpot other) {
            return other != null && Gold == other.Gold && Coins == other.Coins;
        }

        public bool Won()
        {
            return Gold > 0;
        }

    }
}
