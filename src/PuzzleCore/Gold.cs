/*
 * Turns "g" items into gold, registers a single editor brush for it and offers a Gold objective
 * whose amount the editor fills in automatically.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = System.Object;

namespace PuzzleCore
{
    public class Gold : Feature
    {
        public void OnInitItem(Entity e)
        {
            if (e.definition == "g") // definition has been created by editor
            {
                // Gold blocks its cell and trickles down. It can only be hit through its
                // neighbors, since matches never include it.
                e.type = "Gold";
                e.blocking = true;
                e.hittableByNeighbors = true;
                e.trickling = true;
            }
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            // The brush carries one filter rule: on the field layer it is Allowed for
            // BackgroundField, which limits the fields gold can be painted on.
            brushGroups.AddSimpleBrushGroup(Layer.Item, "Gold", "g",
                new [] {FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed, "BackgroundField")});
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
            possibleObjectives.Add(new Objective()
            {
                type = "Gold",
                autoAmount = true
            });

        }
    }
}
