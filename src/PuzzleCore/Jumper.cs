/*
 * Sets up "j" jumper items and "t" target fields. A jumper hit by a qualifying match flies to the
 * match's active cell and, when it lands, hits or pushes the item there. A jumper that arrives on
 * a target field fulfils its objective and is removed with an animation. The class also registers
 * the editor brushes and an auto-amount objective.
 */
using System;
using System.Collections.Generic;

namespace PuzzleCore
{
    public class Jumper : Feature
    {
        [Inject]
        private HitEntity hitEntity;

        [Inject]
        private Grid grid;

        [Inject]
        private Pool pool;

        [Inject]
        private Events events;

        /// <summary>
        /// Seconds of flight per cell of distance.
        /// </summary>
        private const float speed = 0.3f;

        [Inject]
        private LevelEditorViewConfig levelEditorViewConfig;

        public void OnInitItem(Entity e)
        {
            if (e.definition == "j") // definition has been created by editor
            {
                // A jumper is hit only through its neighbors, and matches cannot destroy it.
                e.type = "Jumper";
                e.blocking = true;
                e.hittableByNeighbors = true;
                e.hitable = true;
                e.destructable = false;
                e.swappable = true;
            }
        }

        public void OnInitField(Entity e)
        {
            if (e.definition == "t") // definition has been created by editor
            {
                e.type = "JumperTarget";
                e.hitable = false;
                // Target fields take no hits and block water.
                e.blockWater = true;
            }
        }

        public void OnEntityArrived(Entity subject)
        {
            if (subject.type == "Jumper")
            {
                // This uses GetField directly with the jumper's own cell.
                var field = grid.GetField(subject.gridPosition);
                if (field != null && field.type == "JumperTarget")
                {
                    // fulfil objective
                    hitEntity.FulfillObjectiveIfNecessary(subject, 1);
                    subject.RemoveAnimated();
                }
            }
        }

        public void OnHit(Entity subject, Match match)
        {
            // Only matches with a known type that is not a chain reaction trigger a jump, and only
            // while the jumper is not already moving.
            if (subject.type == "Jumper" && match != null && match.type != Match.Type.Unknown &&  match.type != Match.Type.ChainReaction && !subject.move.active)
            {
                var target = match.activeEntity;
                var flying = grid.GetFlying(target.gridPosition);
                var item = grid.GetItem(target.gridPosition);
                
                // The jump is skipped if something is already flying over the target cell or if
                // the jumper sits on that cell itself.
                if (flying == null && subject.gridPosition != target.gridPosition)
                {
                    // The target has to hold an item that can be hit and destroyed, unless the
                    // match is a ColorRemoval, which jumps regardless.
                    if ((item != null && item.canBeHit && item.destructable) || match.type == Match.Type.ColorRemoval)
                    {
                        // The delay grows with distance. For example, a target two cells away
                        // gives 2 × 0.3 = 0.6 seconds.
                        var delay = (subject.gridPosition - target.gridPosition).magnitude * speed;
                        subject.Move(subject.gridPosition, target.gridPosition, delay);
                        // While it travels, the jumper moves to the Flying layer, which frees its
                        // item cell and lets the target check above see it.
                        grid.SetEntityLayer(subject, Layer.Flying);

                        subject.After(delay, e =>
                        {
                            // The item is fetched again on landing because the cell may have
                            // changed during the flight.
                            item = grid.GetItem(target.gridPosition);
                            if (item != null)
                            {
                                if (item.canBeHit && item.destructable)
                                {
                                    hitEntity.Hit(item, 1);
                                }
                                else
                                {
                                    // An item that cannot be hit and destroyed is pushed away
                                    // instead. The jumper then returns to the item layer on that
                                    // cell.
                                    events.PushItem(item, match);
                                }
                            }
                            grid.SetEntityLayer(subject, Layer.Item);
                        });
                    }
                }
            }
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var brushes = new List<ABrush>();
            var sprites = levelEditorViewConfig.jumper.jumperView.sprites;

            brushes.Add(new SimpleBrush(Layer.Item, "Jumper", "j", string.Empty, sprites[0]));
            brushes.Add(new SimpleBrush(Layer.Field, "JumperTarget", "t", string.Empty, levelEditorViewConfig.jumper.targetSprite));
            // The jumper sprite at index 0 serves as both the item brush and the group icon, while
            // the target brush uses its own sprite.
            var brushGroup = new BrushGroup("Shooter BrushGroup", sprites[0], brushes);
            brushGroups.Add(brushGroup);
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
            possibleObjectives.Add(new Objective()
            {
                type = "Jumper",
                autoAmount = true
            });
        }
    }
}
