/*
 * Sets lives and gold to the absolute values in the life purchase response. Both are looked up
 * through GetResourceData by resource type rather than through the LivesData and GoldData
 * properties.
 */
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.GameResources;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class UpdateLivesAfterPurchaseTransaction : MainPlayerModelTransaction
    {
        private readonly BuyLifeCall.GameState _gameState;

        public UpdateLivesAfterPurchaseTransaction(BuyLifeCall.GameState gameState)
        {
            _gameState = gameState;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            mainPlayer.GetResourceData(ResourceType.Live).Set(_gameState.Lifes);
            mainPlayer.GetResourceData(ResourceType.Gold).Set(_gameState.Gold);
        }
    }
}
