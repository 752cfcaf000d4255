/*
 * Adds a spawner variant written as "r" in level definitions. At field init it is configured like
 * a spawner and typed FluidSpawnerReceiver, which IsReceiving and serialization check. In the
 * level editor it gets its own prefab view labelled with the spawning id and its own brush group.
 * It is saved back as "r" plus sprite index plus direction text.
 */
using System.Collections.Generic;
using PuzzleCore;
using TMPro;
using UnityEngine;

namespace PuzzleCore
{
    [RequiresFeatures(typeof(Spawner), typeof(FluidTrickling))]
    public class FluidSpawnerReceiver : Spawner
    {
        public const string SPAWNER_RECEIVER_BRUSH_GROUP_NAME = "Spawner Receiver BrushGroup";

        [Inject] private LevelEditorViewConfig levelEditorViewConfig;
        [Inject] private BoardView boardView;

        /// <summary>
        /// Only fields defined as "r" are touched here.
        /// </summary>
        public override void OnInitField(Entity e)
        {
            if (e.definition == "r")
            {
                ConfigureEntity(e);
                e.type = "FluidSpawnerReceiver";
            }
        }

        public override void OnLevelEditorSpawningSetsChanged(List<SpawningSet> spawningSets)
        {
            this.UpdateBrushGroup(spawningSets, "FluidSpawnerReceiver", "r");
        }

        public override void OnLevelEditorInitField(Entity e)
        {
            if (e.definition == "r")
            {
                // Any existing view is destroyed first, so re-initialising the field does not
                // leave a second view behind.
                if (e.view)
                {
                    Obj.Destroy(e.view);
                }

                e.view = Obj.Create<EntityView>(levelEditorViewConfig.fluidSpawnerReceiverPrefab, boardView, e.position);
                var text = e.view.GetComponentInChildren<TextMeshPro>();
                if (text)
                {
                    // The label shows the spawning id, so e.spawning must be set by the time the
                    // editor initialises this field.
                    text.text = e.spawning.id.ToString();
                }

                e.view.entity = e;
                this.RotateViewFromDirection(e);
            }
        }

        public override void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var levelEditorBrushGroup = levelEditorViewConfig.fluidSpawnerReceiverPrefab.GetComponentInChildren<SpriteRenderer>().sprite;
            // The group icon is the sprite of the prefab's first child SpriteRenderer. The group
            // starts with no brushes and is kept in the inherited brushGroup field.
            brushGroup = new BrushGroup(SPAWNER_RECEIVER_BRUSH_GROUP_NAME, levelEditorBrushGroup, new List<ABrush>());
            brushGroups.Add(brushGroup);
        }

        /// <summary>
        /// Returns true only for receiver entities, writing "r", then the sprite index, then the
        /// direction text; otherwise it returns false and leaves serialized untouched.
        /// </summary>
        public override bool OnLevelEditorSerializeEntity(Entity e, ref string serialized)
        {
            if (e.spawning != null && e.type == "FluidSpawnerReceiver")
            {
                serialized = "r" + e.spriteIndex + this.DirectionToString(e.spawning.direction);
                return true;
            }

            return false;
        }
    }
}
