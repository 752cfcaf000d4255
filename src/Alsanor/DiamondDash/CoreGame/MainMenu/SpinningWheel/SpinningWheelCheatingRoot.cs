/*
 * Modal scene root that receives the main player, a command factory and the spinning wheel
 * configuration by injection. It exposes five public parameterless methods for printing state,
 * winning jackpots and granting spins. Each body is empty, so calling any of them does nothing.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    public class SpinningWheelCheatingRoot : ModalSceneRoot
    {
        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private SpinningWheelConfiguration _spinningWheelConfiguration;

        public void PrintState()
        {
        }

        public void OnWinJackpotWoodPressed()
        {
        }

        public void OnWinJackpotDiamondPressed()
        {
        }

        public void GrantWoodSpin()
        {
        }

        public void GrantDiamondSpin()
        {
        }
    }
}
