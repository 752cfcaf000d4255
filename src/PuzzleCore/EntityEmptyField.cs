/*
 * Turns field cells with definition "x" into blocking, water-blocking, non-hittable "EmptyField"
 * entities during play. In the level editor it also offers a brush that paints them and creates
 * their view. The IsEmpty extension matches the type string that OnInitField assigns, so the two
 * literals must stay the same.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {

    public static class EntityEmptyFieldExtensions {

        /// <summary>
        /// Returns false for null, so callers can test an unchecked grid lookup directly.
        /// </summary>
        public static bool IsEmpty(this Entity field) {
            return field != null && field.type == "EmptyField";
        }
    }

    public class EmptyField : Feature {

        [Inject] private LevelEditorViewConfig levelEditorViewConfig;
        [Inject] private BoardView boardView;
        [Inject] private LevelEditorViewFactory viewFactory;
        [Inject] private Pool pool;
        [Inject] private Grid grid;

        public void OnInitField(Entity e) {
            if (e.definition == "x") {
                e.type = "EmptyField";
                e.blocking = true;
                e.blockWater = true;
                e.hitable = false;
            }
        }
        [Priority(-100)]
        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
            var emptyFieldSprite = levelEditorViewConfig.emptyFieldPrefab.GetComponentInChildren<SpriteRenderer>().sprite;
            // The brush writes definition "x" with an empty configuration, and its two filter
            // rules mark the Item and Cover layers as Allowed.
            var brush = new SimpleBrush(Layer.Field, "EmptyField", "x", string.Empty, emptyFieldSprite, new FilterRule[] {

                 FilterRule.Create(Layer.Item, null, FilterRule.Type.Allowed),
                 FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed)

            });
            var brushGroup = new BrushGroup("EmptyField BrushGroup", emptyFieldSprite, brush);
            brushGroups.Add(brushGroup);
        }


        public void OnLevelEditorInitField(Entity e) {
            // create view for empty field
            if (e.definition == "x") {
                e.view = Obj.Create<EntityView>(levelEditorViewConfig.emptyFieldPrefab, boardView, e.position);
                // The board background at this cell is refreshed only once a view exists, and the
                // entity is passed so the factory can account for the empty field.
                if (e.view != null) {
                    e.view.entity = e;
                    viewFactory.UpdateBoardBackgroundAtPos(e.gridPosition, e);
                }
            }
        }
    }


}
