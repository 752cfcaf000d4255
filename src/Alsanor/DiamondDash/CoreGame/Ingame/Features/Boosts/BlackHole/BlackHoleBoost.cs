/*
 * Runs a single-phase black hole boost. It hands the triggered gem, its group and the boost's
 * score calculator to the shared dissolve controller and starts that coroutine without waiting. It
 * reports no additional gems because the controller removes them itself.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BlackHole
{
    public class BlackHoleBoost : Boost {

        [Inject]
        private BlackHoleBoostDissolveController _dissolveController;

        public override BoostType Type {
            get { return BoostType.BlackHole(); }
        }

        public override bool IsActionBlocker {
            get { return false; }
        }

        public override string PrefabKey {
            get { return "BlackHoleBoostIcon"; }
        }

        protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems) {
            additionalGems = new HashSet<Entity>();

            // The coroutine is started here and not yielded, so DissolveBoost returns before the
            // effect finishes.
            _dissolveController.Execute(item, group, Calculator).RunCoroutine();
        }
    }
}
