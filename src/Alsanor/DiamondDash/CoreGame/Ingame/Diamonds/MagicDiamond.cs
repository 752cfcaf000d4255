/*
 * Processes a magic diamond. Its position is hit first, then
 * MagicDiamondEffectController.ExecuteAsync runs with the diamond, the base Calculator and the
 * vertical meteor and explosion prefabs, and is waited on. DiamondDissolved is raised only after
 * that. Init sets ImpactRadius to 0 on every magic diamond entity. Unlike the laser and love-burst
 * diamonds, this code does not freeze the game itself.
 */
using System.Collections;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Magic;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class MagicDiamond : Diamond
    {
        [Inject] HitEntity _hitEntity;
        [Inject] Events _events;
        [Inject] MagicDiamondEffectController _effectController;
        
        private readonly AssetProxy<GameObject> _meteorVertical = PrefabLoader.LoadLater<GameObject>("MeteorVertical");
        private readonly AssetProxy<GameObject> _explosion = PrefabLoader.LoadLater<GameObject>("DDExplosion");

        public MagicDiamond() {}

        public override string Id
        {
            get { return "MagicDiamond"; }
        }

        public override SpawnDiamondsSystem.DiamondTypes DiamondType
        {
            get { return SpawnDiamondsSystem.DiamondTypes.MagicDiamond; }
        }

        protected override string EntityPrefab
        {
            get { return "MagicDiamond"; }
        }

        protected override string EntityDefinition
        {
            get { return "diaM"; }
        }
                
        protected override string EntityTypeId
        {
            get { return "MagicDiamond"; }
        }
        
        protected override void Init(Entity entity)
        {
            base.Init(entity);
            // Each new magic diamond entity starts with an impact radius of 0.
            entity.magicDiamond.ImpactRadius = 0;
        }
        
        public override void OnLevelInitialized()
        {
            base.OnLevelInitialized();
        }

        protected override void ProcessDiamondInternal(Entity item)
        {
            // A diamond without a view is not processed.
            if (item == null || !item.HasView()) return;
            MagicDiamondDissolveEffect(item).RunCoroutine();
        }

        private IEnumerator MagicDiamondDissolveEffect(Entity diamond)
        {
            // Hit before the effect starts, so the diamond's cell is handled ahead of the meteor
            // animation.
            _hitEntity.HitPosition(diamond, 1);
            // DiamondDissolved is raised only after the coroutine resumes past this yield, that
            // is, after the effect controller's work.
            yield return _effectController.ExecuteAsync(DiamondType, diamond, Calculator, _meteorVertical, _explosion);
            _events.DiamondDissolved(DiamondType, diamond);
        }
    }
}
