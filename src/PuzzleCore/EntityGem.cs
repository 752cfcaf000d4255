/*
 * Configures item cells with definition "o" as matchable, trickling, reshufflable gems that are
 * possible spawn positions, and builds the level editor brushes that write their configuration.
 * CreateBrush stores color 0 as an empty configuration and any other color as its number.
 * Configure casts the parsed value straight into EntityColor, so brush index, sprite index and
 * color value must line up. A color of EntityColor.Random marks the gem for smart assignment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {

    public static class EntityGemExtensions {

        public static bool IsGem(this Entity e) {
            return e != null && e.type == "Gem";
        }

        public static bool IsGem(this Entity e, EntityColor color) {
            return IsGem(e) && e.color == color;
        }
    }

    public class Gem : Feature {

        [Inject] LevelEditorViewConfig levelEditorViewConfig;

        public void OnInitItem(Entity e) {

            if (e.definition == "o") {
                Configure(e);
            }
        }


        /// <summary>
        /// Public and static so other features can turn an entity into a gem without going through
        /// OnInitItem. spriteIndex must be set before the color cast, which reuses it.
        /// </summary>
        public static void Configure(Entity e) {
            e.type = "Gem";
            e.matchable = true;
            e.swappable = false; // no swaping for Gems
            e.canBeReshuffled = true;
            e.trickling = true;
            e.possibleSpawnPosition = true;
            e.spriteIndex = e.ParseConfiguration();
            e.color = (EntityColor) e.spriteIndex;
            e.colorRemover.targetable = true; // Make it generally targetable
            e.needsSmartAssignment = e.color == EntityColor.Random;
        }
        [Priority(-40)]
        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
            var brushes = new List<ABrush>();

            var sprites = levelEditorViewConfig.gemSpriteView.sprites;
            // One brush per gem sprite: index 0 is not spawnable and every later index is. For
            // example, sprite 2 gives configuration "2", color 2 and a spawnable brush.
            for (int i = 0; i < sprites.Length; i++) {
                brushes.Add(CreateBrush("Gem", "o", i, sprites[i], i > 0));
            }

            var brushGroup = new BrushGroup("Gem BrushGroup", levelEditorViewConfig.gemBrushGroupSprite, brushes);
            brushGroups.Add(brushGroup);
        }


        public static SimpleBrush CreateBrush(string type, string definition, int color, Sprite sprite, bool spawnable = false) {

            // Items painted with this brush are allowed only over the listed field types and under
            // the listed cover types.
            return new SimpleBrush(Layer.Item, type, definition, color != 0 ? color.ToString() : string.Empty, sprite, spawnable, new FilterRule[] {

                FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, new string[] {
                    "BackgroundField",
                    "HeatField",
                    "WaterOutlet",
                    "Water"
                }),
                FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed, new string[] {
                    "Ice",
                    "Chain",
                    "DirtWithItem"
                })

           });
        }
    }

}
