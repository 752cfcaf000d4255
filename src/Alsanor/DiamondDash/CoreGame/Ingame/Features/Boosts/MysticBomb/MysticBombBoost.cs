/*
 * Dissolving a mystic bomb group also removes its neighbouring gems with a bomb explosion. Those
 * gems are scored with a calculator whose multiplier is always the configured bomb multiplier. The
 * dissolve sound is skipped while magic fire mode is active.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.MysticBomb {
    public class MysticBombBoost : Boost {
        [Inject] private MagicFiremodeSystem _firemodeSystem;
        /// <summary>
        /// Reused across dissolves and handed out as additionalGems, so its contents are replaced
        /// on the next dissolve.
        /// </summary>
        private HashSet<Entity> _cachedAffectedGems = new HashSet<Entity>();

        public override BoostType Type {
            get { return BoostType.MysticBomb(); }
        }

        public override bool IsActionBlocker {
            get { return false; }
        }

        public override string PrefabKey {
            get { return "MysticBombBoostIcon"; }
        }

        protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems) {
            if (!_firemodeSystem.IsActive) {
                AudioManager.Play(AudioManager.AvailableSounds.MysticBombDissolved);
            }

            _cachedAffectedGems.Clear();
            BoardAccessor.GetNeighbourGemsOfGemGroup(Grid, group, true, ref _cachedAffectedGems);

            additionalGems = _cachedAffectedGems;

            // Copied into an array for RemoveGemsFromBoard; the scored count equals the set's
            // size.
            var gemsToRemove = new Entity[_cachedAffectedGems.Count];
            _cachedAffectedGems.CopyTo(gemsToRemove);
            GemGroupController.RemoveGemsFromBoard(gemsToRemove, GemDestroyEffectType.BombExplosion);

            Scoring.UpdateScore(gemsToRemove.Length, Calculator);
        }

        protected override IScoreCalculator CreateScoreCalculator() {
            return Scoring.CreateCalculator<MysticBombBoostScoreCalculator>();
        }
    }

    public class MysticBombBoostScoreCalculator : BaseGemGroupCalculator {
        /// <summary>
        /// Ignores both mode and group size.
        /// </summary>
        protected override float GetMultiplier(CalculationMode mode, int groupSize) {
            return Data.BoostBombMultiplier;
        }
    }
}
