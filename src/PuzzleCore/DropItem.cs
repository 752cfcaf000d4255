/*
 * Configures "D" items as colored drop items and "^" fields as their landing targets. When a drop
 * item arrives directly over a target, it becomes hittable and is hit away. While a level loads,
 * it adds one spawning constraint token for each colored DropItem objective. When the editor saves
 * a level, it strips those tokens out again. It also registers the editor brushes and the possible
 * objectives.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore
{
    public class DropItem : Feature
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
        private LevelEditorViewConfig levelEditorViewConfig;

        [Inject]
        private BoardView boardView;

        /// <summary>
        /// Only entities with definition "D" are configured. The configuration string, parsed as an
        /// int, becomes the color, so configuration "2" gives color 2 and sprite index 2.
        /// </summary>
        public virtual void OnInitItem(Entity e)
        {
            if (e.definition == "D")
            {
                ConfigureDropItem(e, (EntityColor) e.ParseConfiguration(), e.gridPosition);
            }
        }

        /// <summary>
        /// Drop items trickle down and can be swapped, but matches can neither hit nor destroy them
        /// until they reach a target. The position argument is not read.
        /// </summary>
        private void ConfigureDropItem(Entity e, EntityColor color, IntVector2 position)
        {
            e.type = "DropItem";
            e.trickling = true;
            e.hitable = false;
            e.destructable = false;
            e.swappable = true;

            e.sticky = true;
            e.spriteIndex = (int) color;
            e.color = color;
        }

        /// <summary>
        /// A "^" field marks the cell a drop item has to land above. It blocks, takes no hits and
        /// is not removed when its hitpoints reach zero.
        /// </summary>
        public void OnInitField(Entity e)
        {
            if (e.definition == "^")
            {
                e.blocking = true;
                e.hitable = false;
                e.destroyOnZeroHitpoints = false;
                e.destructable = false;
                e.type = "DropItemTarget";
            }
        }

        public void OnLevelInitialized()
        {
            foreach (var virtualObjective in round.objectiveProgress)
            {
                if (virtualObjective.type == "DropItem")
                {
                    // Creates the level's global constraint list on first use so the lookup below
                    // always has a list to search.
                    var spawningConstraints = round.currentLevel.globalSpawningConstraints ?? (round.currentLevel.globalSpawningConstraints = new List<SpawningConstraints>());
                    var colorAsString = EntityColorExtensions.IntToString(virtualObjective.color);
                    // A constraint is keyed by definition "D" plus the objective color as a
                    // string, so each colored objective adds at most one entry. The values min 0
                    // and max -1 are what the serializer later recognises as these tokens.
                    var index = spawningConstraints.FindIndex(c => c.definition == "D" && c.configuration == colorAsString);
                    if (index == -1)
                    {
                        var spawningConstraint = new SpawningConstraints
                        {
                            definition = "D",
                            configuration = colorAsString,
                            min = 0,
                            max = -1
                        };
                        spawningConstraints.Add(spawningConstraint);
                        index = 0;
                    }
                }
            }
        }

        public virtual void OnEntityArrived(Entity e)
        {
            if (e.type == "DropItem") // it has arrived
            {
                // Checks the field at the same x and y minus one. GetFieldIfValid returns null
                // outside the grid, and the null check covers that edge.
                var field = grid.GetFieldIfValid(new IntVector2(e.gridPosition.x, e.gridPosition.y - 1));
                if (field != null && field.type == "DropItemTarget") // arrived at target
                {
                    // Hitting and destruction are enabled just before the hit so that HitPosition
                    // can actually remove the item, which matches and trickling could not do
                    // before.
                    e.hitable = e.destructable = true;
                    hitEntity.HitPosition(e, 1);
                }
            }
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
            // Sprite index 0 is skipped, so colors start at 1. With four sprites the editor offers
            // DropItem objectives for colors 1, 2 and 3.
            var sprites = levelEditorViewConfig.dropItem.spriteView.sprites;
            for (var i = 1; i < sprites.Length; i++)
            {
                possibleObjectives.Add(new Objective() {type = "DropItem", color = (EntityColor) i});
            }
        }

        public virtual void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var brushes = new List<ABrush>();
            var sprites = levelEditorViewConfig.dropItem.spriteView.sprites;
            for (var i = 1; i < sprites.Length; i++)
            {
                // Each brush paints definition "D" with the loop index as its configuration,
                // matching the color that OnInitItem parses back.
                brushes.Add(Gem.CreateBrush("DropItem", "D", i, sprites[i], true));
            }

            brushes.Add(new SimpleBrush(Layer.Field, "DropItemTarget", "^", string.Empty, levelEditorViewConfig.dropItem.targetSprite,
                new[]
                {
                    FilterRule.Create(Layer.Item, null, FilterRule.Type.Allowed),
                    FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed)
                }));
            // The group icon is sprites[1], so the sprite array needs at least two entries.
            var brushGroup = new BrushGroup("DropItem BrushGroup", sprites[1], brushes);

            brushGroups.Add(brushGroup);
        }

        public void OnLevelEditorSerializeLevel(Level level)
        {
            if (level.globalSpawningConstraints != null)
            {
                // remove remaining objective tokens
                level.globalSpawningConstraints.RemoveAll(s => s.definition == "D" && s.min == 0 && s.max == -1);
                if (level.globalSpawningConstraints.Count == 0)
                {
                    // An emptied list is stored as null, so a saved level with no constraints
                    // stays without a list.
                    level.globalSpawningConstraints = null;
                }
            }
        }
    }
}
