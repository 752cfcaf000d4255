using System.Collections.Generic;

namespace PuzzleCore {
    /// <summary>
    /// Dirt covering an item; it counts toward Dirt objectives and locks the item below.
    /// </summary>
    public class DirtWithItem : Feature {
        [Inject]
        Pool pool;
        [Inject]
        Grid grid;
        [Inject]
        ArrivingSystem arrivingSystem;

        public void OnInitCover (Entity e)
        {
            if (e.definition == "d") {
                e.type = "DirtWithItem";
                e.blocking = true;
                e.hitBlocking = true; // hitting the Cover first, don't trickle away before matching
                e.hittableByNeighbors = true;
                // Counted under the Dirt objective rather than its own type name.
                e.objectiveType = "Dirt";
            }
        }

        public void OnLevelInitialized ()
        {
            foreach (var e in pool)
                if (e.type == "DirtWithItem") {
                    var item = grid.GetItem (e.gridPosition);
                    if (item != null) {
                        e.lockedComponents = new Entity ();
                        CopyComponents (item, e.lockedComponents);
                        // The covered item stays hittable by neighbours and colour-targetable;
                        // only movement and matching are locked.
                        item.trickling = false; // immunity against reshuffle and trickling
                        item.triggerByDoubleTapping = false;
                        item.interactable = false; // immunity against muliplier
                        item.possibleSpawnPosition = false;
                        item.matchable = false;
                    }
                }
        }

        public void OnEntityDestroyed (Entity entity)
        {
            if (entity.type == "DirtWithItem") {
                var coveredItem = grid.GetItem (entity.gridPosition);
                if (coveredItem != null)
                    coveredItem.After (0.4f, (a) => {
                        CopyComponents (entity.lockedComponents, coveredItem);
                        arrivingSystem.arrivingEntities.Ensure (coveredItem);
                    });
            }
        }

        void CopyComponents (Entity source, Entity target)
        {
            target.trickling = source.trickling;
            target.triggerByDoubleTapping = source.triggerByDoubleTapping;
            target.interactable = source.canInteract;
            target.possibleSpawnPosition = source.possibleSpawnPosition;
            target.matchable = source.canMatch;
        }


        public void OnLevelEditorInitBrushes (List<BrushGroup> brushGroups)
        {
            // DirtWithItem cannot be initially placed on top of a Crate. If it loses the item though, it is allowed to stay on top of the Crate afterwards.
            brushGroups.AddSimpleBrushGroup (Layer.Cover, "DirtWithItem", "d", new [] {
                FilterRule.Create (Layer.Item, "o", FilterRule.Type.IsEmpty), // It is not possible to place a DirtWithItem on top of a Crate
            });
        }
    }
}
