/*
 * Plays a one-shot explosion animation at each removed gem's board position, choosing one of five
 * prefabs by the destroy effect type. Every effect type has its own prefab proxy, its own
 * DynamicAssetPool and its own release callback. The spawn method subscribes that callback to the
 * view's OnFinishedAnimation event. When the animation ends, the callback unsubscribes itself,
 * resets the view and returns it to the same pool. Keeping these three in matching sets is what
 * lets a finished view go back to the pool it was taken from.
 */
using System;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects
{
    public class GemDestroyEffectSystem : Feature
    {
        /// <summary>
        /// One prefab proxy per effect type, each paired with the pool and the release method of
        /// the same type below.
        /// </summary>
        private readonly AssetProxy<OneTimeAnimationEffectView> _gemExplosionPrefab =
            PrefabLoader.LoadLater<OneTimeAnimationEffectView>("GemExplosion");

        private readonly AssetProxy<OneTimeAnimationEffectView> _gemBombExplosionPrefab =
            PrefabLoader.LoadLater<OneTimeAnimationEffectView>("GemBombExplosionEffect");

        private readonly AssetProxy<OneTimeAnimationEffectView> _fireModeExplosionPrefab =
            PrefabLoader.LoadLater<OneTimeAnimationEffectView>("FiremodeExplosionEffect");

        private readonly AssetProxy<OneTimeAnimationEffectView> _loveBurstDiamondPrefab =
            PrefabLoader.LoadLater<OneTimeAnimationEffectView>("LoveBurstDiamondExplosion");

        private readonly AssetProxy<OneTimeAnimationEffectView> _superNovaExplosionPrefab =
            PrefabLoader.LoadLater<OneTimeAnimationEffectView>("SuperNovaExplosionEffect");

        [Inject]
        private BoardView _boardView;

        private DynamicAssetPool _gemExplosion;
        private DynamicAssetPool _gemBombExplosion;
        private DynamicAssetPool _fireModeExplosion;
        private DynamicAssetPool _loveBurstDiamond;
        private DynamicAssetPool _superNovaExplosion;

        /// <summary>
        /// The pools are built in the constructor, so every pool exists before OnPostRemoveGems can
        /// spawn anything.
        /// </summary>
        public GemDestroyEffectSystem()
        {
            _gemExplosion = new DynamicAssetPool(_boardView, 0);
            _gemBombExplosion = new DynamicAssetPool(_boardView, 0);
            _fireModeExplosion = new DynamicAssetPool(_boardView, 0);
            _loveBurstDiamond = new DynamicAssetPool(_boardView, 0);
            _superNovaExplosion = new DynamicAssetPool(_boardView, 0);
        }

        /// <summary>
        /// Spawns one explosion per entry in gems, all with the same effect type. An empty array
        /// spawns nothing. A null entry throws from SpawnExplosion, which stops the loop for the
        /// remaining gems.
        /// </summary>
        public void OnPostRemoveGems(Entity[] gems, GemDestroyEffectType destroyEffect)
        {
            for (var i = 0; i < gems.Length; i++)
            {
                // Spawn explosions
                SpawnExplosion(gems[i], destroyEffect);
            }
        }

        /// <summary>
        /// Maps the effect type to its pool, prefab and release callback. Any type without its own
        /// case, including Default as passed by GemGroupHandler, falls back to the plain gem
        /// explosion.
        /// </summary>
        private OneTimeAnimationEffectView SpawnExplosion(Entity entity, GemDestroyEffectType effectType)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity", "No entity defined.");
            }

            switch (effectType)
            {
                case GemDestroyEffectType.BombExplosion:

                    return SpawnExplosion(_gemBombExplosion, _gemBombExplosionPrefab, entity.position,
                        ReleaseBombExplosion);
                case GemDestroyEffectType.GemExplosion:

                    return SpawnExplosion(_gemExplosion, _gemExplosionPrefab, entity.position, ReleaseGemExplosion);
                case GemDestroyEffectType.FireModeExplosion:

                    return SpawnExplosion(_fireModeExplosion, _fireModeExplosionPrefab, entity.position,
                        ReleaseFireModeExplosion);
                case GemDestroyEffectType.LoveBurstDiamondExplosion:

                    return SpawnExplosion(_loveBurstDiamond, _loveBurstDiamondPrefab, entity.position,
                        ReleaseLoveBurstDiamond);
                case GemDestroyEffectType.SuperNovaExplosion:

                    return SpawnExplosion(_superNovaExplosion, _superNovaExplosionPrefab, entity.position,
                        ReleaseSuperNovaExplosion);
                default:

                    return SpawnExplosion(_gemExplosion, _gemExplosionPrefab, entity.position, ReleaseGemExplosion);
            }
        }

        private OneTimeAnimationEffectView SpawnExplosion(DynamicAssetPool assetPool,
            AssetProxy<OneTimeAnimationEffectView> assetProxy, Vector2 position,
            Action<OneTimeAnimationEffectView> onDone)
        {
            // The position is set as localPosition, so the entity's position is taken relative to
            // the view's parent transform rather than in world space.
            var explosion = assetPool.CreateAssetFromPool<OneTimeAnimationEffectView>(assetProxy);
            explosion.transform.localPosition = position;
            // The handler is added every time a view is taken from the pool. It must be removed
            // again on release, or a reused view would run the release once for each earlier use.
            explosion.OnFinishedAnimation += onDone;
            return explosion;
        }

        /// <summary>
        /// Each release callback first removes itself, matching the subscription made at spawn, and
        /// calls Reset before the view goes back to its own pool.
        /// </summary>
        private void ReleaseBombExplosion(OneTimeAnimationEffectView view)
        {
            view.OnFinishedAnimation -= ReleaseBombExplosion;
            view.Reset();
            _gemBombExplosion.Release(view);
        }

        private void ReleaseGemExplosion(OneTimeAnimationEffectView view)
        {
            view.OnFinishedAnimation -= ReleaseGemExplosion;
            view.Reset();
            _gemExplosion.Release(view);
        }

        private void ReleaseFireModeExplosion(OneTimeAnimationEffectView view)
        {
            view.OnFinishedAnimation -= ReleaseFireModeExplosion;
            view.Reset();
            _fireModeExplosion.Release(view);
        }

        private void ReleaseLoveBurstDiamond(OneTimeAnimationEffectView view)
        {
            view.OnFinishedAnimation -= ReleaseLoveBurstDiamond;
            view.Reset();
            _loveBurstDiamond.Release(view);
        }

        private void ReleaseSuperNovaExplosion(OneTimeAnimationEffectView view)
        {
            view.OnFinishedAnimation -= ReleaseSuperNovaExplosion;
            view.Reset();
            _superNovaExplosion.Release(view);
        }
    }
}
