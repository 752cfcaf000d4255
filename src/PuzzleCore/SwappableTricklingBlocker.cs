/*
 * Turns "T" items into trickling, swappable, hit-blocking blockers that neighbours can hit and
 * that color removers may target. It registers their editor brush group and objective, and adds a
 * null-safe type check for them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
    public class SwappableTricklingBlocker : Feature
    {
        public SwappableTricklingBlocker()
        {
        }

        public void OnInitItem(Entity e)
        {
            if (e.definition == "T")
            {
                e.type = "SwappableTricklingBlocker";
                e.blocking = true;
                e.hittableByNeighbors = true;
                e.trickling = true;
                e.swappable = true;
                e.hitpoints = e.ParseConfiguration(1);
                e.hitBlocking = true;
                e.colorRemover.targetable = true;
            }
        }

        public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
        {
            // This brush allows only BackgroundField fields underneath.
            brushGroups.AddSimpleBrushGroup(Layer.Item, "SwappableTricklingBlocker", "T", true, FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField"));
        }

        public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
        {
            possibleObjectives.Add(new Objective { type = "SwappableTricklingBlocker", autoAmount = true });
        }
    }

    public static class EntitySwappableTricklingBlockerExtensions
    {
        /// <summary>
        /// Compares the exact type string, unlike IsGemGrower, which matches any type containing
        /// its text.
        /// </summary>
        public static bool IsSwappableTricklingBlocker(this Entity e)
        {
            return e != null && e.type == "SwappableTricklingBlocker";
        }
    }
}
