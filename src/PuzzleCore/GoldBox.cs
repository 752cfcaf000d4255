/*
 * A Box variant for cover definition "g" with type "GoldBox", reusing the base class's Init,
 * LevelInitialized and EntityDestroyed. Each handler is overridden to filter on "GoldBox", so
 * through virtual dispatch a GoldBox feature handles only GoldBox entities and leaves plain Boxes
 * alone. Its editor brush has the same placement rules as Box, and it offers GoldBox as a possible
 * objective.
 */
using System.Collections.Generic;

namespace PuzzleCore {
    public class GoldBox : Box {
        public override void OnInitCover (Entity e)
        {
            if (e.definition == "g") {
                e.type = "GoldBox";
                Init (e);
            }
        }

        public override void OnLevelInitialized ()
        {
            foreach (var e in pool)
                if (e.type == "GoldBox")
                    LevelInitialized (e);
        }

        public override void OnEntityDestroyed (Entity entity)
        {
            if (entity.type == "GoldBox")
                EntityDestroyed (entity);
        }


        public override void OnLevelEditorInitBrushes (List<BrushGroup> brushGroups)
        {
            brushGroups.AddSimpleBrushGroup (Layer.Cover, "GoldBox", "g", new [] {
                FilterRule.Create (Layer.Item, null, FilterRule.Type.NotAllowed, new [] { "Dirt", "StaticBlocker", "StrongTricklingBlocker", "StrongStaticBlocker" }), // no Box burried inside "walls"
                FilterRule.Create (Layer.Field, null, FilterRule.Type.Allowed, new [] { "BackgroundField", "HeatField" }), // Box can only be placed on empty and heat fields
                FilterRule.Create (Layer.Item, "o", FilterRule.Type.IsEmpty), // It is not possible to place a Box on top of a Crate
            });
        }

        public override void OnLevelEditorInitPossibleObjectives (List<Objective> possibleObjectives)
        {
            possibleObjectives.Add (new Objective () { type = "GoldBox", autoAmount = true });
        }
    }
}
