/*
 * A match with blocks and a total line length under 5 spawns a ColorRemoverFragment. Its prefab
 * name carries the number of fragments already on the board. Once two or more earlier fragments
 * exist, they fuse with the new one. The old entities are removed at once, and their views slide
 * onto the new fragment over 0.7 s. After that delay, every fragment view goes, and a full
 * ColorRemover with an effect replaces the new fragment. A fragment triggered before fusion runs
 * ColorRemover's color removal capped at three targets. The fragments list is shared scratch
 * state, refilled on each qualifying match.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore
{
    class ColorRemoverFragment : Feature
    {
        [Inject]
        private Pool pool;
        [Inject]
        private HitEntity hitEntity;
        [Inject]
        private ViewFactory viewFactory;
        [Inject]
        private Sounds sounds;
        [Inject]
        private ColorRemover colorRemover;
        [Inject]
        private Grid grid;
        [Inject]
        private DelayedActionSystem delayedAction;

        private const int targetCount = 3;
        private const int fusionCount = 3;
        private const float moveDuration = 0.7f;

        private readonly EntityList fragments = new EntityList();

        private readonly AssetProxy<GameObject> fusionEffectPrefab = AssetLoader.LoadLater<GameObject>("FX/fx_ice_break");

        public bool OnProcessMatch(Match match)
        {
            if (match.blockCount > 0 && match.totalLineLength < 5)
            {
                // Counted before the new fragment exists, so the count equals the earlier
                // fragments and doubles as the prefab index: 0, 1, then 2.
                fragments.Set(item => item.type == "ColorRemoverFragment");
                var fragment = CreateFragment(match.activeEntity.gridPosition, fragments.Count);

                // fusionCount - 1 is 2. With two earlier fragments, they and the new one make
                // three and fuse, and any extra earlier fragments are fused too.
                if (fragments.Count >= fusionCount - 1)
                {
                    Fuse(fragments, fragment);
                }

                return true;
            }
            return false;
        }

        private void Fuse(EntityList previousFragments, Entity currentFragment)
        {
            // Copied because the shared fragments list can be refilled by another match before the
            // delayed action runs.
            var fusedFragments = new List<Entity>();
            foreach (var frag in previousFragments)
            {
                fusedFragments.Add(frag);
                // The entity leaves the pool immediately while its view stays for the slide
                // animation; the view is destroyed in the delayed action.
                pool.DestroyEntity(frag);
                // Reparenting makes the local zero that MoveView targets the new fragment's
                // position.
                frag.view.transform.SetParent(currentFragment.view.transform);
                frag.view.MoveView(Vector2.zero, moveDuration);
            }

            delayedAction.After(moveDuration, () =>
            {
                foreach (var frag in fusedFragments)
                {
                    frag.view.DestroyView();
                }

                pool.DestroyEntity(currentFragment);
                currentFragment.view.DestroyView();

                // The new ColorRemover takes the current fragment's grid position, which is read
                // after that entity was destroyed.
                var fusedColorRemover = colorRemover.Create(currentFragment.gridPosition);
                Obj.CreateGameObject(fusionEffectPrefab, fusedColorRemover.view.gameObject);
            });
        }

        public bool OnTrigger(Entity subject, TriggerType type)
        {
            if (subject.type == "ColorRemoverFragment")
            {
                colorRemover.TriggerColorRemoval(subject, type, targetCount);
                return true;
            }
            return false;
        }

        public Entity CreateFragment(IntVector2 pos, int index)
        {
            var e = pool.CreateEntity();
            e.type = "ColorRemoverFragment";
            e.prefab = "ColorRemoverFragment" + index;
            e.move.target = pos;
            e.position = pos;
            e.layer = Layer.Item;
            e.swappable = true;
            e.trickling = true;
            e.triggerBySwapping = true;
            e.triggerByDoubleTapping = true;
            e.triggerByDestroying = true;
            viewFactory.Create(e);
            return e;
        }
    }
}
