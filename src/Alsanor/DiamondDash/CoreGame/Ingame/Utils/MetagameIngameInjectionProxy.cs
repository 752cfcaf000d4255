using PuzzleCore;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils
{
    /// <summary>
    /// Exists only so the Injector can be handed in through injection and read by whoever holds
    /// this controller.
    /// </summary>
    public class MetagameIngameInjectionProxy : Controller
    {
        [Inject]
        public Injector Injector;
    }
}
