/*
 * Fires the boost attached to a tapped gem by passing its whole boosted group to the event
 * pipeline.
 */
using UnityEngine;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Boosts
{
    public class BoostController : Controller
    {
        [Inject]
        private BoostSystem _boostSystem = null;

        [Inject]
        PuzzleCore.Events _events;

        /// <summary>
        /// Returns false, with isActionBlocker false, for a null gem or a gem outside any boosted
        /// group; otherwise it reports the boost's IsActionBlocker. The removed entities from the
        /// event are not used.
        /// </summary>
        public bool TriggerBoostOfGem(Entity gem, out bool isActionBlocker)
        {
            isActionBlocker = false;

            Boost boost;
            Alsanor.DiamondDash.CoreGame.Ingame.Gems.GemGroup group;
            if (gem != null && _boostSystem.GetAssignedBoostOfGem(gem, out group, out boost))
            {
                System.Collections.Generic.HashSet<Entity> removedEntities;
                _events.ProcessGemGroupInput(gem, group, out removedEntities);
                isActionBlocker = boost.IsActionBlocker;
                return true;
            }

            return false;
        }
    }
}
