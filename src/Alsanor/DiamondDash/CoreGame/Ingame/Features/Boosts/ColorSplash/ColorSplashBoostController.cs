/*
 * Runs a color-splash activation. Execute picks a center gem and starts a coroutine that flies an
 * icon effect from the tapped gem to that center. When the flight ends it plays a splash effect,
 * collects nearby gems through the model and paints them in the tapped gem's color and sprite. One
 * splash effect view is created lazily and reused, while a new flying effect is created on each
 * activation.
 */
using System.Collections;
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire;
using Alsanor.DiamondDash.Foundation;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash
{
    public class ColorSplashBoostController : Controller
    {
        [Inject] private BoardView _boardView;
        [Inject] private ViewFactory _viewFactory;

        [Inject] private ColorSplashBoostModel _colorSplashBoostModel;


        private readonly AssetProxy<FlyingComponentEffect> _removeEffectPrefab =
            PrefabLoader.LoadLater<FlyingComponentEffect>("ColorSplashBoostIconEffect");

        private readonly AssetProxy<ColorSplashBoostTriggerEffectView> _triggerEffectPrefab =
            PrefabLoader.LoadLater<ColorSplashBoostTriggerEffectView>("ColorSplashBoostTriggerEffect");

        private ColorSplashBoostTriggerEffectView _triggerEffect;

        [Inject] private MagicFiremodeSystem _firemodeSystem;

        [Inject] private Events _events;

        /// <summary>
        /// The center is a random gem at least one cell from the border and not tied to a boost.
        /// The tapped entity is the fallback when no such gem exists.
        /// </summary>
        public void Execute(ColorSplashBoostBalanceData balanceData, Entity entity)
        {
            _events.FreezeGame(true);
            _events.FreezeInput(true);
            // The dissolve sound is skipped while magic fire mode is active.
            if (!_firemodeSystem.IsActive)
            {
                AudioManager.Play(AudioManager.AvailableSounds.ColorBoostDissolved);
            }
            var centerGem = _colorSplashBoostModel.GetTargetEntity();
            if (centerGem == null)
            {
                centerGem = entity;
            }
            CoroutineExtensions.RunCoroutine(SpawnFlyingBottleAndColorGems(entity, balanceData, centerGem.gridPosition));
            _events.FreezeGame(false);
            _events.FreezeInput(false);
        }

        /// <summary>
        /// Creates the splash view under the board view on first use and afterwards only
        /// repositions and replays it.
        /// </summary>
        private void AddExplosionEffect(IntVector2 position)
        {
            if (_triggerEffect == null)
            {
                _triggerEffect = PrefabLoader.Create<ColorSplashBoostTriggerEffectView>(_triggerEffectPrefab.asset,
                    _boardView.gameObject);
            }

            _triggerEffect.transform.localPosition = position;
            _triggerEffect.Play();
        }

        /// <summary>
        /// Runs over several frames and yields until the flying effect finishes, so the recolor
        /// happens after the flight. A null tapped entity ends it with no visible effect.
        /// </summary>
        private IEnumerator SpawnFlyingBottleAndColorGems(Entity tappedGemEntity, ColorSplashBoostBalanceData balanceData,
            IntVector2 targetPos)
        {
            if (tappedGemEntity == null)
            {
                yield break;
            }

            var effect = PrefabLoader.Create<FlyingComponentEffect>(_removeEffectPrefab.asset, _boardView.gameObject);
            effect.transform.localPosition = tappedGemEntity.gridPosition;
            effect.TargetPosition = targetPos;
            var spriteView = effect.GetComponent<BaseSpriteView>();
            if (spriteView != null)
            {
                spriteView.SetSprite(tappedGemEntity);
            }
            else
            {
                // The icon prefab must carry a BaseSpriteView to show the tapped gem's sprite;
                // without one this throws.
                throw new MissingComponentException("ColorSplashBoostIconEffect does not contain a BaseSpriteView.");
            }
            yield return effect.RunAsync();

            AddExplosionEffect(targetPos);
            AudioManager.Play(AudioManager.AvailableSounds.ColorBoostSplash);
            // Gems are collected only after the flight, so the board state at landing decides
            // which gems change color.
            var affectedEntities = _colorSplashBoostModel.CollectAffectedEntities(balanceData, targetPos, tappedGemEntity);
            RecolorGems(affectedEntities, tappedGemEntity);
        }

        /// <summary>
        /// Copies both color and sprite index, so the affected gems look like the reference gem and
        /// carry its color. Only entities with a view get a sprite refresh.
        /// </summary>
        private void RecolorGems(List<Entity> targetEntities, Entity referencEntity)
        {
            for (int i = 0; i < targetEntities.Count; i++)
            {
                targetEntities[i].color = referencEntity.color;
                targetEntities[i].spriteIndex = referencEntity.spriteIndex;
                if (targetEntities[i].view != null)
                {
                    targetEntities[i].view.UpdateSprite();
                }
            }
        }
    }
}
