/*
 * Adds a stored quantity of one reward type to the main player when the transaction is executed;
 * only lives are handled.
 */
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class UpdateResourcesAfterFbRequestTransaction : MainPlayerModelTransaction
    {
        private readonly RewardType _resType;
        private readonly int _quantity;
        
        public UpdateResourcesAfterFbRequestTransaction(RewardType resType, int quantity)
        {
            _resType = resType;
            _quantity = quantity;
        }
        
        public override void Execute(MainPlayer mainPlayer)
        {
            switch (_resType)
            {
                case RewardType.Lives:
                    mainPlayer.LivesData.Add(_quantity);
                    break;

                // Any reward type other than lives is only logged as an error, and the player is
                // left unchanged.
                default:
                    UnityEngine.Debug.LogError("No definition how to update the RewardResource: " + _resType);
                    break;
            }
        }
    }
}
