/*
 * Plays an explosion effect at an entity and later hits it, optionally with its neighbours,
 * through HitEntity. The effect prefab comes as a proxy from AssetLoader.LoadLater and is
 * instantiated under the board view.
 */
using UnityEngine;

namespace PuzzleCore
{
    internal class Explosions : Controller
    {
        [Inject] private BoardView boardView;
        [Inject] private HitEntity hitEntity;
        [Inject] private DelayedActionSystem delayedAction;

        private readonly AssetProxy<GameObject> explosionPrefab = AssetLoader.LoadLater<GameObject>("FX/fx_exlosion");

        public void Explode(Entity target, bool hitNeighbors = false, int amount = 1, float showDelay = 0, float hitDelay = 0.4f, Match match = null)
        {
            // A showDelay of exactly zero shows the effect at once; any other value schedules it.
            if (showDelay == 0)
            {
                Show(target);
            }
            else
            {
                target.After(showDelay, Show);
            }
            // The hit is always scheduled, 0.4 after this call by default, independent of
            // showDelay.
            target.After(hitDelay, e => Hit(e, amount, hitNeighbors, match));
        }

        private void Show(Entity e)
        {
            Show(e.position);
        }

        public void Show(Vector2 position)
        {
            Obj.CreateGameObject(explosionPrefab, boardView, position);
        }

        private void Hit(Entity target, int amount, bool hitNeighbors, Match match)
        {
            hitEntity.HitPosition(target, amount, match);
            if (hitNeighbors)
            {
                hitEntity.HitNeighbors(target, amount, match);
            }
        }
    }
}
