/*
 * Adds a quantity of a basic resource (coins, gold or lives) to the main player when executed. Any
 * other reward type changes nothing and only logs an error.
 */
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class UpdateResourcesTransaction : MainPlayerModelTransaction
    {
        private readonly RewardType _resType;
        private readonly int _quantity;

        public UpdateResourcesTransaction(RewardType resType, int quantity)
        {
            _resType = resType;
            _quantity = quantity;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            switch (_resType)
            {
                case RewardType.Coins:
                    mainPlayer.CoinsData.Add(_quantity);
                    break;
                case RewardType.Gold:
                    mainPlayer.GoldData.Add(_quantity);
                    break;
                case RewardType.Lives:
                    mainPlayer.LivesData.Add(_quantity);
                    break;
                // Reward types without a branch here, such as boosts or spin tickets, are not
                // applied. Callers must route those through a transaction that handles them.
                default:
                    UnityEngine.Debug.LogError("No definition how to update the RewardResource: " + _resType);
                    break;
            }
        }
    }
}
