/*
 * Gold diamond that, when processed, hits its own cell and runs the plasma-ball dissolve effect on
 * it. It then flies a gold bar icon from its position to the score view's focus point, and only
 * after that adds 1 to the score and raises DiamondDissolved. All steps run in one coroutine, each
 * waiting for the previous one to finish.
 */
using System.Collections;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Plasma;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class GoldDiamond : Diamond
    {
        /// <summary>
        /// Loaded lazily; one icon object is created per activation and destroyed when its flight
        /// ends.
        /// </summary>
        private readonly AssetProxy<GameObject> _goldBarGained = PrefabLoader.LoadLater<GameObject>("FlyingGoldBarIcon");
        [Inject]
        private BoardView _board;

        [Inject]
        private Events _events;

        [Inject]
        private ScoreSystem _scoreSystem;

        [Inject]
        private ScoreViewHandler _scoreView;

        [Inject]
        private HitEntity _hitEntity;
        
        [Inject]
        private PlasmaBallEffectController _plasmaBallDissolveController;

        public GoldDiamond()
        {

        }

        public override string Id
        {
            get { return "GoldDiamond"; }
        }

        public override Features.Diamonds.SpawnDiamondsSystem.DiamondTypes DiamondType
        {
            get { return Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.GoldDiamond; }
        }

        protected override string EntityPrefab
        {
            get { return "GoldDiamond"; }
        }

        protected override string EntityDefinition
        {
            get { return "diaGo"; }
        }

        protected override string EntityTypeId
        {
            get { return "GoldDiamond"; }
        }

        public override void OnLevelInitialized()
        {
            base.OnLevelInitialized();
        }

        protected override void ProcessDiamondInternal(Entity item)
        {
            // For a null or view-less entity nothing runs, so no score is added and no
            // DiamondDissolved event is raised.
            if (item == null || !item.HasView())
            {
                return;
            }
            
            CoroutineExtensions.RunCoroutine(DissolveDiamondEffect(item));
        }

        private IEnumerator DissolveDiamondEffect(Entity diamond)
        {
            // Read before the hit and the dissolve so the gold bar starts where the diamond stood.
            var diamondPos = diamond.view.transform.position;
            _hitEntity.HitPosition(diamond);
            yield return _plasmaBallDissolveController.ExecuteAsync(diamond, 2);
            yield return StartFlyingGoldBarFx(diamondPos, DdConfiguration.InGame.GoldDiamondFlyingGoldbarDuration);
            _scoreSystem.UpdateScore(1);
            _events.DiamondDissolved(DiamondType, diamond);
        }

        private IEnumerator StartFlyingGoldBarFx(Vector3 targetPos, float duration)
        {
            var flyingGoldBarFx = PrefabLoader.CreateGameObject(_goldBarGained, _board);
            flyingGoldBarFx.transform.position = targetPos;
            var endPos = _scoreView.UiFocusPosition;
            // WaitForCompletion keeps the coroutine here until the InOutQuad tween reaches the
            // score view, so the object is destroyed only after it arrives.
            yield return flyingGoldBarFx.transform.DOMove(endPos, duration).SetEase(Ease.InOutQuad).WaitForCompletion();
            Object.Destroy(flyingGoldBarFx);

        }
    }
}
