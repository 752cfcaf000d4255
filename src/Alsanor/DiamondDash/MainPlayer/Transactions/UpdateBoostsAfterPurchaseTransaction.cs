/*
 * Replaces all five boost counts with the absolute values in the boost purchase response. Even
 * when only one boost was bought, every boost is overwritten with the response's numbers.
 */
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class UpdateBoostsAfterPurchaseTransaction : MainPlayerModelTransaction
    {
        private readonly BuyBoostCall.GameState _gameState;

        public UpdateBoostsAfterPurchaseTransaction(BuyBoostCall.GameState gameState)
        {
            _gameState = gameState;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb).Set(_gameState.Bombs);
            mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus).Set(_gameState.Time);
            mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash).Set(_gameState.ColorSplash);
            mainPlayer.GetBoostData(BoostType.BaseType.BlackHole).Set(_gameState.BlackHoles);
            mainPlayer.GetBoostData(BoostType.BaseType.SuperCube).Set(_gameState.SuperCubes);
        }
    }
}
