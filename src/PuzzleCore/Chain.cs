/*
 * Chain covers ("c") lock the item beneath them with a different flag set than Box. The item stays
 * matchable and targetable by color removal, but loses neighbour hits, trickling, double-tap
 * triggering, interaction, spawn position use and reshuffling. When the chain is destroyed, the
 * saved flags are written back at once, with no delay and no arriving registration.
 */
using System.Collections.Generic;

namespace PuzzleCore {
    public static class EntityChainExtensions {
        public static bool IsChain (this Entity e) { return e != null && e.type == "Chain"; }
    }
    public class Chain : Feature {
        [Inject]
        Pool pool;
        [Inject]
        Grid grid;

        public void OnInitCover (Entity e)
        {
            if (e.definition == "c") {
                e.type = "Chain";
                e.blocking = true;
                e.hitBlocking = true;
                // Hitpoints come from ParseConfiguration called with 0.
                e.hitpoints = e.ParseConfiguration (0);
            }
        }

        public void OnLevelInitialized ()
        {
            foreach (var e in pool)
                if (e.type == "Chain") {
                    var item = grid.GetItem (e.gridPosition);
                    if (item != null) {
                        // The snapshot is taken before the flags are cleared; covers with no item
                        // beneath get no lockedComponents.
                        e.lockedComponents = new Entity ();
                        CopyComponents (item, e.lockedComponents);
                        item.hittableByNeighbors = false;
                        item.trickling = false; // immunity against reshuffle and trickling
                        item.triggerByDoubleTapping = false;
                        item.interactable = false; // immunity against muliplier
                        item.possibleSpawnPosition = false;
                        item.canBeReshuffled = false;
                    }
                }
        }

        public void OnEntityDestroyed (Entity e)
        {
            if (e.type == "Chain") {
                var item = grid.GetItem (e.gridPosition);
                // Flags are restored only if an item still sits at the chain's cell.
                if (item != null)
                    CopyComponents (e.lockedComponents, item);
            }
        }

        /// <summary>
        /// Writes back the six flags that OnLevelInitialized clears.
        /// </summary>
        void CopyComponents (Entity source, Entity target)
        {
            target.hittableByNeighbors = source.hittableByNeighbors;
            target.trickling = source.trickling;
            target.triggerByDoubleTapping = source.triggerByDoubleTapping;
            target.interactable = source.canInteract;
            target.possibleSpawnPosition = source.possibleSpawnPosition;
            target.canBeReshuffled = source.canBeReshuffled;
        }


        public void OnLevelEditorInitBrushes (List<BrushGroup> brushGroups)
        {
            brushGroups.AddSimpleBrushGroup (Layer.Cover, "Chain", "c", new [] {
                FilterRule.Create (Layer.Item, null, FilterRule.Type.NotAllowed, new [] { "Dirt", "StaticBlocker", "StrongTricklingBlocker", "StrongStaticBlocker" }), // no Chain burried inside "walls"
                FilterRule.Create (Layer.Field, null, FilterRule.Type.Allowed, new [] { "BackgroundField", "HeatField" }), // Chain can only be placed on empty and heat fields
                FilterRule.Create (Layer.Item, "o", FilterRule.Type.IsEmpty), // It is not possible to place a Chain on top of a Crate
            });
        }

        public void OnLevelEditorInitPossibleObjectives (List<Objective> possibleObjectives)
        {
            possibleObjectives.Add (new Objective () { type = "Chain", autoAmount = true });
        }
    }
}
