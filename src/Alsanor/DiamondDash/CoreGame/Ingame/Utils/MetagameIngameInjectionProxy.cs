/*
 * A Controller whose only member is a public Injector, filled in through the Inject attribute and
 * readable by other code.
 */
using PuzzleCore;
using Alsanor.DiamondDash.Foundation.Injection;
using Inject = Alsanor.DiamondDash.Foundation.Injection.Inject;
using Injector = Alsanor.DiamondDash.Foundation.Injection.Injector;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils
{
    public class MetagameIngameInjectionProxy : Controller
    {
        [Inject]
        public Injector Injector;
    }
}
