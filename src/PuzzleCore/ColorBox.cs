using System;
using System.Collections.Generic;

namespace PuzzleCore {
    /// <summary>
    /// A box with a colour that is cleared only by a matching colour or a bomb.
    /// </summary>
    public class ColorBox : Feature {
        [Inject]
        Pool pool;
        [Inject]
        Grid grid;
        [Inject]
        ArrivingSystem arrivingSystem;
        [Inject]
        HitEntity hitEntity;
        [Inject]
        LevelEditorViewConfig levelEditorViewConfig;

        public void OnInitCover (Entity e)
        {
            if (e.definition == "B") {
                e.type = "ColorBox";
                e.blocking = true;
                e.hitBlocking = true; // hitting the Cover first, don't trickle away before matching
                e.hittableByNeighbors = true;
                e.spriteIndex = e.ParseConfiguration (0);
                // The sprite index from configuration doubles as the box's colour.
                e.color = (EntityColor)e.spriteIndex;
            }
        }

        public void OnLevelInitialized ()
        {
            foreach (var e in pool)
                if (e.type == "ColorBox") {
                    var item = grid.GetItem (e.gridPosition);
                    if (item != null) {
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
        }

        public bool OnCanBeDestroyed (Entity subject, Match match)
        {
            // Boxes are destroyed whenever a Match OR a Bomb hits them because that is the desired (default) behaviour
            // and in order to add a bit complexity the player can be left in the hand whether to clear a box from the board
            // by means of a Bomb or wait for the player to find a Match (or set a Match up via Switch, or remove it by means of a Colorbomb)
            return (subject.type == "ColorBox" && (match == null || match.activeEntity.color == subject.color || match.activeEntity.bomb.radius > 0)) || (subject.type != "ColorBox");
        }

        public void OnEntityDestroyed (Entity entity)
        {
            if (entity.type == "ColorBox") {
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
            target.colorRemover.targetable = source.colorRemover.targetable;
            target.hittableByNeighbors = source.hittableByNeighbors;
            target.trickling = source.trickling;
            target.triggerByDoubleTapping = source.triggerByDoubleTapping;
            target.interactable = source.canInteract;
            target.possibleSpawnPosition = source.possibleSpawnPosition;
            target.matchable = source.canMatch;
        }


        public void OnLevelEditorInitBrushes (List<BrushGroup> brushGroups)
        {
            brushGroups.AddSimpleBrushGroup (Layer.Cover, "ColorBox", "B", levelEditorViewConfig, new [] {
                FilterRule.Create (Layer.Item, "o", FilterRule.Type.IsEmpty), // It is not possible to place a ColorBox on top of a Crate
            });
        }

        public void OnLevelEditorInitPossibleObjectives (List<Objective> possibleObjectives)
        {
            // The objective colour is random, so levels may ask for any colour box.
            possibleObjectives.Add (new Objective () { type = "ColorBox", autoAmount = true, color = EntityColor.Random });
        }
    }
}
