/*
 * Turns cover entities defined as "b" into Box covers that lock the item beneath them. At level
 * start, the item's interaction flags are saved into the cover's lockedComponents and switched
 * off. When the cover is destroyed, they are restored after a 0.4 second delay. The protected
 * Init, LevelInitialized and EntityDestroyed helpers hold this logic so the GoldBox subclass can
 * reuse it for its own type. The class also registers the editor brush with its placement rules
 * and offers Box as a level objective.
 */
using System.Collections.Generic;

namespace PuzzleCore {
    public static class EntityBoxExtensions {
        public static bool IsBox (this Entity e) { return e != null && e.type == "Box"; }
    }
    public class Box : Feature {
        [Inject]
        protected Pool pool;
        [Inject]
        Grid grid;
        [Inject]
        ArrivingSystem arrivingSystem;

        public virtual void OnInitCover (Entity e)
        {
            if (e.definition == "b") {
                e.type = "Box";
                Init (e);
            }
        }

        /// <summary>
        /// Makes the cover block its cell and take hits and neighbour hits itself, with hitpoints
        /// from ParseConfiguration called with 1.
        /// </summary>
        protected static void Init (Entity e)
        {
            e.blocking = true;
            e.hitBlocking = true; // hitting the Cover first, don't trickle away before matching
            e.hittableByNeighbors = true;
            e.hitpoints = e.ParseConfiguration (1);
        }

        public virtual void OnLevelInitialized ()
        {
            foreach (var e in pool)
                if (e.type == "Box")
                    LevelInitialized (e);
        }

        /// <summary>
        /// With no item under the cover nothing is saved, so lockedComponents is set only for
        /// covers that had an item at level start.
        /// </summary>
        protected void LevelInitialized (Entity e)
        {
            var item = grid.GetItem (e.gridPosition);
            if (item != null) {
                // The snapshot is a fresh Entity used only as a flag holder, taken before the
                // flags below are cleared so the originals survive.
                e.lockedComponents = new Entity ();
                CopyComponents (item, e.lockedComponents);
                item.colorRemover.targetable = false; // immunity against matches
                item.hittableByNeighbors = false; // immunity against bombs and neighbor-interactions
                item.trickling = false; // immunity against reshuffle and trickling
                item.triggerByDoubleTapping = false;
                item.interactable = false; // immunity against muliplier
                item.possibleSpawnPosition = false;
                item.matchable = false;
            }
        }

        public virtual void OnEntityDestroyed (Entity entity)
        {
            if (entity.type == "Box")
                EntityDestroyed (entity);
        }

        /// <summary>
        /// The restore is deferred 0.4 seconds on the covered item, and the item is then handed to
        /// arrivingSystem.
        /// </summary>
        protected void EntityDestroyed (Entity entity)
        {
            var coveredItem = grid.GetItem (entity.gridPosition);
            if (coveredItem != null)
                coveredItem.After (0.4f, (a) => {
                    CopyComponents (entity.lockedComponents, coveredItem);
                    arrivingSystem.arrivingEntities.Ensure (coveredItem);
                });
        }

        /// <summary>
        /// Copies the seven flags used for locking; the snapshot's canInteract and canMatch are
        /// read into interactable and matchable.
        /// </summary>
        void CopyComponents (Entity source, Entity target)
        {
            target.colorRemover.targetable = source.colorRemover.targetable;
            target.hittableByNeighbors = source.hittableByNeighbors;
            target.trickling = source.trickling;
            target.triggerByDoubleTapping = source.triggerByDoubleTapping;
            target.interactable = source.canInteract;
            target.possibleSpawnPosition = source.possibleSpawnPosition;
            target.matchable = source.canMatch;
        }


        public virtual void OnLevelEditorInitBrushes (List<BrushGroup> brushGroups)
        {
            brushGroups.AddSimpleBrushGroup (Layer.Cover, "Box", "b", new [] {
                FilterRule.Create (Layer.Item, null, FilterRule.Type.NotAllowed, new [] { "Dirt", "StaticBlocker", "StrongTricklingBlocker", "StrongStaticBlocker" }), // no Box burried inside "walls"
                FilterRule.Create (Layer.Field, null, FilterRule.Type.Allowed, new [] { "BackgroundField", "HeatField" }), // Box can only be placed on empty and heat fields
                FilterRule.Create (Layer.Item, "o", FilterRule.Type.IsEmpty), // It is not possible to place a Box on top of a Crate
            });
        }

        public virtual void OnLevelEditorInitPossibleObjectives (List<Objective> possibleObjectives)
        {
            possibleObjectives.Add (new Objective () { type = "Box", autoAmount = true });
        }
    }
}
