/*
 * Handles the triple-fire diamond's activation. When a diamond entity is processed, the code
 * registers a hit at its position. It then waits for the shared magic-diamond effect controller to
 * play a vertical meteor and an explosion, using this diamond's calculator. Only after that
 * coroutine finishes does it raise the dissolved event. On initialization the entity's impact
 * radius is set to 2.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    using System.Collections;
    using PuzzleCore;
    using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Magic;
    using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
    using UnityEngine;

    public class TripleFireDiamond : Diamond
    {
        [Inject] private HitEntity _hitEntity;
        [Inject] private Events _events;

        [Inject] private MagicDiamondEffectController _effectController;

        private readonly AssetProxy<GameObject> _meteorVertical = PrefabLoader.LoadLater<GameObject>("TripleFireMeteorVertical");
        private readonly AssetProxy<GameObject> _explosion = PrefabLoader.LoadLater<GameObject>("DDExplosion");

        public override string Id => "TripleFireDiamond";

        public override SpawnDiamondsSystem.DiamondTypes DiamondType => SpawnDiamondsSystem.DiamondTypes.TripleFireDiamond;

        protected override string EntityPrefab => "TripleFireDiamond";

        protected override string EntityDefinition => "tridia";

        protected override string EntityTypeId => "TripleFireDiamond";

        protected override void Init(Entity entity)
        {
            base.Init(entity);
            // Assigned after base.Init has run, so any value base initialization writes to this
            // field is replaced by 2.
            entity.magicDiamond.ImpactRadius = 2;
        }

        public override void OnLevelInitialized()
        {
            base.OnLevelInitialized();
        }

        protected override void ProcessDiamondInternal(Entity item)
        {
            // A null entity or one without a view is skipped entirely: no hit, no effect and no
            // dissolved event.
            if (item == null || !item.HasView())
            {
                return;
            }
            MagicDiamondDissolveEffect(item).RunCoroutine();
        }

        private IEnumerator MagicDiamondDissolveEffect(Entity diamond)
        {
            _hitEntity.HitPosition(diamond);
            // Waiting here makes the dissolved event fire only after the meteor and explosion
            // effect has completed.
            yield return _effectController.ExecuteAsync(DiamondType, diamond, Calculator, _meteorVertical, _explosion);
            _events.DiamondDissolved(DiamondType, diamond);
        }
    }
}
