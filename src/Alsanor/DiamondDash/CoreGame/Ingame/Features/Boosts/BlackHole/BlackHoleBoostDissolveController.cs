/*
 * Runs the black-hole dissolve. Execute freezes the game, collects every gem of the trigger gem's
 * colour and shows the background overlay. A pooled hole effect grows and shrinks at the trigger
 * position. Every other gem of that colour is hidden and replaced by an effect view that travels
 * to the centre, joined to the centre by a lightning line, and the real gems are removed from the
 * board right away. Once all effect views report finished, the score is updated by the gem count,
 * pooled objects are released and the game is unfrozen. The two lists are instance state, cleared
 * at the start of each Execute.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BlackHole
{
    public class BlackHoleBoostDissolveController : Controller
    {
        /// <summary>
        /// These prefabs are loaded lazily by key the first time a pool creates one.
        /// </summary>
        protected readonly AssetProxy<BlackHoleBoostTriggerEffectGemView> TriggerEffectEntityViewPrefab
            = PrefabLoader.LoadLater<BlackHoleBoostTriggerEffectGemView>("BlackHoleBoostTriggerEffectEntity");

        protected readonly AssetProxy<GameObject> TriggerEffectHoleViewPrefab
            = PrefabLoader.LoadLater("BlackHoleBoostTriggerHoleEffect");

        protected readonly AssetProxy<LineObjectConnector> TriggerEffectFlashViewPrefab
            = PrefabLoader.LoadLater<LineObjectConnector>("BlackHoleBoostTriggerEffectFlashView");

        /// <summary>
        /// The gems to dissolve for the current run, refilled in Execute and also counted for the
        /// score.
        /// </summary>
        protected List<Entity> AffectedGemsList = new List<Entity>();

        /// <summary>
        /// Effect views still in play. Each travelling view removes itself when done, and
        /// AllGemAnimationsAreFinished reads this list.
        /// </summary>
        protected List<BlackHoleBoostTriggerEffectGemView> AnimatedGemEffectsViews = new List<BlackHoleBoostTriggerEffectGemView>();

        private readonly DynamicAssetPool _poolBlackHoleEffect;
        private readonly DynamicAssetPool _poolFlashView;
        private readonly DynamicAssetPool _poolGemEffectView;

        [Inject]
        protected BoostSystem BoostSystem;

        [Inject]
        protected GemGroupController GemGroupController;


        [Inject]
        protected PuzzleCore.Grid Grid;

        [Inject]
        protected ScoreSystem ScoreSystem;

        [Inject]
        protected Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow.DiamondDashFlow DiamondDashFlow;

        [Inject]
        protected BoardView BoardView;

        [Inject]
        protected Events _events;

        /// <summary>
        /// All timings scale by 2/3: the hole grows in about 0.067 s, holds for about 0.133 s and
        /// shrinks in 0.2 s, which is 0.4 s in total, and each gem travels in 0.2 s.
        /// </summary>
        private readonly float DurationFactor = 2f / 3f;

        public BlackHoleBoostDissolveController() {
            _poolBlackHoleEffect = new DynamicAssetPool(BoardView.gameObject, 1);
            _poolFlashView = new DynamicAssetPool(BoardView.gameObject, 8);
            _poolGemEffectView = new DynamicAssetPool(BoardView.gameObject, 8);
        }

        public virtual IEnumerator Execute(Entity item, GemGroup group, IScoreCalculator calculator) {

            // Without a view there is no position for the effects, so the run ends before freezing
            // the game.
            if (item == null || !item.HasView()) {
                yield break;
            }

            _events.FreezeGame(true);

            AffectedGemsList.Clear();
            AnimatedGemEffectsViews.Clear();

            // The trigger gem has this colour, so it is included in the list and in the score
            // count.
            BoardAccessor.CollectAllGemsOfSameColor(Grid, item.color, ref AffectedGemsList);

            _events.EnableFadedOutBackgroundOverlay(true);

            GameObject blackHoleView = _poolBlackHoleEffect.CreateAssetFromPool(TriggerEffectHoleViewPrefab);
            blackHoleView.transform.position = item.view.transform.position;
            // The hole starts at scale 0.01, grows to 8 and shrinks back to 0.01 through the
            // sequence below.
            blackHoleView.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

            var sequence = DOTween.Sequence();
            sequence.Append(blackHoleView.transform.DOScale(8, DurationFactor*0.1f))
                    .AppendInterval(DurationFactor*0.2f)
                    .Append(blackHoleView.transform.DOScale(0.01f, DurationFactor*0.3f));
            sequence.Play();

            item.view.Hide();
            GemGroupController.RemoveSubObjectsFromEntity(item);

            // The centre view doesn't travel, so it is marked finished at once. It stays in the
            // tracking list without blocking the wait, and ReleaseAll frees it at the end.
            var centerGemView = CreateBlackHoleGemEffectItem(item);
            centerGemView.HasFinished = true;

            CreateAndRunAllEffectGems(item, centerGemView);

            // The real gems are removed while the effect views are still flying. The animations
            // use their own pooled views, and the gem views were hidden beforehand.
            GemGroupController.RemoveGemsFromBoard(AffectedGemsList.ToArray(),
                GemDestroyEffectType.BombExplosion);

            // Polled every frame until every tracked view reports finished.
            yield return new WaitUntil(AllGemAnimationsAreFinished);

            // The count includes the trigger gem and any gem without a view, since all of them are
            // in the list.
            ScoreSystem.UpdateScore(AffectedGemsList.Count, calculator);

            _poolBlackHoleEffect.Release(blackHoleView);

            // Frees the centre view and any gem effect views still taken. The travelling views
            // have already released themselves.
            _poolGemEffectView.ReleaseAll();

            _events.EnableFadedOutBackgroundOverlay(false);

            _events.FreezeGame(false);
        }

        protected void CreateAndRunAllEffectGems(Entity item, BlackHoleBoostTriggerEffectGemView centerGemView) {
            for (int i = 0; i < AffectedGemsList.Count; i++) {
                var gem = AffectedGemsList[i];
                // The trigger gem is recognised by position and skipped, and gems without a view
                // cannot be animated.
                if (item.position == gem.position || !gem.HasView()) {
                    continue;
                }

                gem.view.Hide();
                GemGroupController.RemoveSubObjectsFromEntity(gem);

                var effectGemView = CreateBlackHoleGemEffectItem(gem);
                // Each gem's animation is started, not awaited, so all gems fly toward the centre
                // in parallel.
                AnimateGemEffectAndLightningForGem(effectGemView, effectGemView.gameObject,
                        centerGemView.gameObject).RunCoroutine();
            }
        }

        /// <summary>
        /// Returns true once no tracked view is unfinished, which includes an empty list.
        /// </summary>
        protected bool AllGemAnimationsAreFinished() {
            bool HasFinished = true;
            for (int i = 0; i < AnimatedGemEffectsViews.Count; i++) {
                var view = AnimatedGemEffectsViews[i];
                if (!view.HasFinished) {
                    HasFinished = false;
                    break;
                }
            }

            return HasFinished;
        }

        protected IEnumerator AnimateGemEffectAndLightningForGem(BlackHoleBoostTriggerEffectGemView view,
                                                                 GameObject fromViewObject, GameObject toViewObject) {

            // The line runs from the centre view (origin) to the travelling gem view (target), so
            // it follows the gem as it moves.
            LineObjectConnector lightningEffect = AddLightningEffect(toViewObject, fromViewObject);

            // Moves from the gem's position to the centre in 0.3 × 2/3 = 0.2 s.
            yield return view.StartAnimation(fromViewObject.transform.position, toViewObject.transform.position,
                0.3f*DurationFactor);

            // Removing the view lets the polling in Execute stop waiting on it.
            AnimatedGemEffectsViews.Remove(view);

            _poolFlashView.Release(lightningEffect);
            _poolGemEffectView.Release(view);
        }

        protected LineObjectConnector AddLightningEffect(GameObject origin, GameObject target) {
            var effect = _poolFlashView.CreateAssetFromPool(TriggerEffectFlashViewPrefab);
            effect.Origin = origin;
            effect.TargetObject = target;

            return effect;
        }

        protected BlackHoleBoostTriggerEffectGemView CreateBlackHoleGemEffectItem(Entity centeredGem)
        {
            var effect = _poolGemEffectView.CreateAssetFromPool(TriggerEffectEntityViewPrefab);
            // The effect is placed on the gem's current view and shows that gem's sprite.
            // Registering it makes Execute wait for it to finish.
            effect.transform.position = centeredGem.view.transform.position;
            effect.transform.localScale = Vector3.one;
            effect.SetSprite(centeredGem);

            AnimatedGemEffectsViews.Add(effect);
            return effect;
        }

    }
}
