/*
 * Processes a plasma diamond by handing the diamond and its stored ImpactRadius to
 * PlasmaBallEffectController.ExecuteAsync, together with the base Calculator. After waiting on it,
 * the code raises DiamondDissolved. Init stores the configured PlasmaBallImpactRadius on each new
 * entity. GuaranteedSpawnDistanceFromBorder returns that same configured value, so the spawn
 * distance from the border and the blast radius come from one setting.
 */
using System.Collections;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Plasma;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class PlasmaDiamond : Diamond
    {
        [Inject] Pool _pool;
        [Inject] Grid _grid;
        [Inject] ViewFactory _viewFactory;
        [Inject] RemoveEntitySystem _removeEntitySystem;
        [Inject] BoardView _board;
        [Inject] Events _events;
        [Inject] SpawnDiamondsSystem _diamondSystem;
        [Inject] Round _round;
        [Inject] PlasmaBallEffectController _effectController;

        public PlasmaDiamond() {}

        public override string Id
        {
            get { return "PlasmaDiamond"; }
        }

        public override SpawnDiamondsSystem.DiamondTypes DiamondType
        {
            get { return SpawnDiamondsSystem.DiamondTypes.PlasmaDiamond; }
        }

        protected override string EntityPrefab
        {
            get { return "PlasmaDiamond"; }
        }

        protected override string EntityDefinition
        {
            get { return "diaPl"; }
        }
                
        protected override string EntityTypeId
        {
            get { return "PlasmaDiamond"; }
        }

        /// <summary>
        /// The same configured value that Init writes as each entity's impact radius.
        /// </summary>
        protected override int GuaranteedSpawnDistanceFromBorder
        {
            get { return DdConfiguration.InGame.PlasmaBallImpactRadius; }
        }

        protected override void ProcessDiamondInternal(Entity item)
        {
            // A diamond without a view is not processed.
            if (item == null || !item.HasView()) return;
            PlasmaDiamondDissolveEffect(item).RunCoroutine();
        }

        private IEnumerator PlasmaDiamondDissolveEffect(Entity diamond)
        {
            // The radius is read from the entity when the effect runs, not from the configuration,
            // so a value changed on the entity after Init is the one used.
            yield return _effectController.ExecuteAsync(diamond, diamond.PlasmaDiamond.ImpactRadius, Calculator);
            _events.DiamondDissolved(DiamondType,diamond);
        }

        protected override void Init(Entity e)
        {
            base.Init(e);
            // Each new plasma diamond starts with the configured impact radius.
            e.PlasmaDiamond.ImpactRadius = DdConfiguration.InGame.PlasmaBallImpactRadius;
        }
    }
}
