/*
 * Runs a boost in two phases. The shared black-hole dissolve runs on the triggered gem and its
 * group, then after half a second it runs again on a random valid gem not assigned to a boost.
 * DissolveBoost reports an empty set of additional gems and starts the two-phase coroutine without
 * waiting on it. The coroutine yields on each dissolve, so the phases never overlap.
 */
using System.Collections;
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BlackHole;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BinaryBlackHole
{
    public class BinaryBlackHoleBoost : Boost
    {
        [Inject]
        private BlackHoleBoostDissolveController _dissolveController;

        /// <summary>
        /// One WaitForSeconds instance is created per boost and reused for the pause on every run.
        /// </summary>
        private readonly WaitForSeconds _waitBeforeBeginSecondPhase = new WaitForSeconds(0.5f);

        public override BoostType Type
        {
            get { return BoostType.BlackHoleBinary(); }
        }

        public override bool IsActionBlocker {
            get { return false; }
        }

        public override string PrefabKey {
            get { return "BinaryBlackHoleBoostIcon"; }
        }

        protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems) {
            // The set stays empty because the dissolve controller removes the gems itself.
            additionalGems = new HashSet<Entity>();

            Execute(item, group).RunCoroutine();
        }

        private IEnumerator Execute(Entity item, GemGroup group) {
            yield return _dissolveController.Execute(item, group, this.Calculator);

            yield return _waitBeforeBeginSecondPhase;

            //Dissolve a second, randomly chosen gem
            Entity randomGem = BoardAccessor.GetRandomValidGem(Grid, BoostSystem.IsGemNotAssignedToBoost);

            // When no gem qualifies, a message is logged and the coroutine ends after the first
            // phase only.
            if (randomGem == null) {
                WooDebug.Log("Couldn't found a random gem for the second black hole event!");
                yield break;
            }

            // The random gem is wrapped in a one-element group. The controller then collects every
            // gem of that gem's colour on its own.
            yield return _dissolveController.Execute(randomGem, new GemGroup(new Entity[] { randomGem }), this.Calculator);
        }
    }
}
