/*
 * Adds the gold and coins of a won team battle jackpot to the player. Both amounts are added
 * unconditionally, so a zero part leaves that balance unchanged.
 */
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class TeamBattleRewardTransaction : MainPlayerModelTransaction
    {
        private readonly TeamBattleJackpot _reward;

        public TeamBattleRewardTransaction(TeamBattleJackpot reward)
        {
            _reward = reward;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("Adding {0} gold and {1} coins after having won TB".Fmt(_reward.Gold,
                                                                              _reward.Coins));

            mainPlayer.GoldData.Add(_reward.Gold);
            mainPlayer.CoinsData.Add(_reward.Coins);
        }
    }
}
