/*
 * Extends drop items with two kinds of radius target: fixed "~" items and movable "@" items with a
 * color, set up like drop items. When a drop item arrives next to either kind, or a movable target
 * arrives next to a drop item, the pieces move together and the drop item is hit 0.12 seconds
 * later. While the first DropItem objective still needs exactly one item, each such meeting writes
 * a spawning constraint with max 0 for that drop item's definition and configuration. Only the two
 * radius target brushes are offered in the editor.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore {
    [RequiresFeatures(typeof (DropItem))]
    public class RadiusDropItem : DropItem
    {
        [Inject]
        private Grid grid;

        [Inject]
        private HitEntity hitEntity;

        [Inject]
        private Round round;

        [Inject]
        private ViewFactory viewFactory;

        [Inject]
        private Pool pool;

        [Inject]
        private Spawner spawner;

        [Inject]
        private LevelEditor levelEditor;

        [Inject]
        private TricklingSystem tricklingSystem;

        [Inject]
        private DelayedActionSystem delayedActionSystem;

        /// <summary>
        /// The override replaces the base "D" handling. It configures only "@" moving targets and
        /// "~" fixed targets.
        /// </summary>
        public override void OnInitItem(Entity e)
        {
            if (e.definition == "@")
            {
                // Moving targets parse their color from the configuration just as drop items do,
                // so configuration "3" gives color 3 and sprite 3.
                ConfigureDropItemRadiusMovingTarget(e, (EntityColor) e.ParseConfiguration(), e.gridPosition);
            }

            if (e.definition == "~")
            {
                ConfigureDropItemRadiusTarget(e);
            }
        }

        private void ConfigureDropItemRadiusMovingTarget(Entity e, EntityColor color, IntVector2 position)
        {
            e.type = "DropItemRadiusMovingTarget";
            e.trickling = true;
            e.hitable = false;
            e.destructable = false;
            e.swappable = true;

            e.sticky = true;
            e.spriteIndex = (int) color;
            e.color = color;
        }

        private void ConfigureDropItemRadiusTarget(Entity e)
        {
            e.type = "DropItemRadiusTarget";
            e.blocking = true;
            e.hitable = false;
            e.destroyOnZeroHitpoints = false;
            e.destructable = false;
        }

        public override void OnEntityArrived(Entity e)
        {
            if (e.type == "DropItem") // it has arrived
            {
                // Every valid neighbor of the arrived drop item is checked. Each radius target
                // found moves the drop item onto that target's cell and schedules its hit.
                var neighbors = grid.items.GetValidElementsAround(e.gridPosition);

                foreach (var neighbor in neighbors)
                {
                    // check if any of the neighbors is a drop item radius target
                    if (neighbor.type == "DropItemRadiusMovingTarget" || neighbor.type == "DropItemRadiusTarget") 
                    {
                        // find last drop item objective if exists
                        var dropItemObjective = round.objectiveProgress.Find(o => o.type == "DropItem");
                        RemoveSpawningConstraints(e, dropItemObjective);
                        // The 0.12 second move and the delayed hit use the same duration, so the
                        // hit lands when the move ends.
                        e.Move(neighbor.gridPosition, 0.12f);
                        delayedActionSystem.After(0.12f, () => HitAndCompleteObjective(e));
                    }
                }
            }
            else if (e.type == "DropItemRadiusMovingTarget")
            {
                // The reverse case: a moving target that arrives next to a drop item moves onto
                // the drop item's cell, and the drop item is hit after the move.
                var neighbors = grid.items.GetValidElementsAround(e.gridPosition);
                foreach (var neighbor in neighbors)
                {
                    if (neighbor.type == "DropItem")
                    {
                        // find last drop item objective if exists
                        var dropItemObjective = round.objectiveProgress.Find(o => o.type == "DropItem");
                        RemoveSpawningConstraints(neighbor, dropItemObjective);
                        e.Move(neighbor.gridPosition, 0.12f);
                        delayedActionSystem.After(0.12f, () => HitAndCompleteObjective(neighbor));
                    }
                }
            }
        }

        private void RemoveSpawningConstraints(Entity e, Objective objective)
        {
            // Nothing is written unless the first DropItem objective exists and still needs
            // exactly one item.
            if(objective != null && objective.NeededAmountActual == 1){
                // The rule has min and max both 0 and takes the drop item's own definition and
                // configuration, so it overwrites any entry with the same key or is added as a new
                // one.
                var spawningRule = new SpawningConstraints {
                    definition = e.definition,
                    configuration = e.configuration,
                    min = 0,
                    max = 0
                };
                var index = -1;
                var spawningConstraints = round.currentLevel.globalSpawningConstraints;
                if(spawningConstraints == null)
                {
                    e.hitable = e.destructable = true;
                    hitEntity.HitPosition(e, 1);
                }
                else
                {
                    index = spawningConstraints.FindIndex(
                        c => c.definition == e.definition && c.configuration == e.configuration);
                }

                if (index > -1)
                {
                    spawningConstraints[index] = spawningRule;
                }
                else
                {
                    spawningConstraints.Add(spawningRule);
                }
            }
        }

        private void HitAndCompleteObjective(Entity e)
        {
            e.hitable = e.destructable = true;
            hitEntity.HitPosition(e, 1);
        }

        public override void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var brushes = new List<ABrush>();
            // The group icon is taken from the first brush, the fixed target.
            brushes.Add(SimpleBrush.CreateSimpleItem("DropItemRadiusTarget", "~"));
            brushes.Add(SimpleBrush.CreateSimpleItem("DropItemRadiusMovingTarget", "@"));
            brushGroups.Add(new BrushGroup("RadiusDropItem targets", brushes[0].sprite, brushes));
        }
    }
}
