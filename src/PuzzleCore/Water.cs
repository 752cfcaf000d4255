/*
 * Floods free cells with water fields and opens water outlets. After assets load, outside edit
 * mode, every existing water field spreads to its valid neighbours. Free cells get a new water
 * field, and an unhit outlet is made hittable and hit; each such cell spreads again 0.2 seconds
 * later. Destroying a water-blocking entity reopens its cell, and spreading restarts from the
 * first neighbour that holds water or an outlet at zero hitpoints. IsFree decides where water may
 * go.
 */
using System.Linq;
using UnityEngine;

namespace PuzzleCore
{
    public class Water : Feature
    {
        [Inject]
        private Grid grid;

        [Inject]
        private ViewFactory viewFactory;

        [Inject]
        private Pool pool;

        [Inject]
        private HitEntity hitEntity;

        [Inject]
        private LevelEditor levelEditor;

        [Inject]
        private Events events;

        private const float delay = 0.2f;

        public Water()
        {
        }

        public void OnInitField(Entity e)
        {
            if (e.definition == "w")
            {
                InitWater(e);
            }
        }

        public void OnInitItem(Entity e)
        {
            if (e.definition == "W")
            {
                InitOutlet(e);
            }
        }

        private void InitWater(Entity e)
        {
            e.type = "Water";
            e.hitable = false;
            e.blockWater = true;
        }

        private void InitOutlet(Entity e)
        {
            e.type = "WaterOutlet";
            e.hitable = false;
            // Outlets are not destroyed at zero hitpoints; OnEntityDestroyed treats an outlet at 0
            // hitpoints as a water source.
            e.destroyOnZeroHitpoints = false;
            e.hitpoints = 1;
        }

        private Entity Create(IntVector2 pos)
        {
            var e = pool.CreateEntity();
            e.position = pos; //autom. Type-Cast zu Vector, da gridPosition ein IntVector2 ist
            e.move.target = pos;
            e.layer = Layer.Field;
            InitWater(e);
            viewFactory.Create(e);
            return e;
        }

        public void OnAssetsLoaded()
        {
            if (levelEditor.inEditMode)
            {
                return;
            }
            // Iterates a copy of the fields, so water that Spread creates during this loop is not
            // visited here. New water spreads through its own delayed callback instead.
            foreach (var field in grid.fields.Cast<Entity>().ToList()) //geht alle Felder ab, die Referenzen auf Entities haben
            {
                if (field != null)
                    if (field.type == "Water")
                    {
                        Spread(field.gridPosition);
                    }
            }
        }

        public void OnEntityDestroyed(Entity destroyedEntity)
        {
            var pos = destroyedEntity.gridPosition;
            // Only a destroyed water-blocking entity whose cell is now free can let water in.
            // IsFree still accepts entities at pos that are flagged willBeDestroyedThisFrame.
            if (destroyedEntity.blockWater && IsFree(pos))
                foreach (var direction in grid.allDirections)
                {
                    var neighbourPos = pos + direction;
                    if (grid.IsValidPosition(neighbourPos))
                    {
                        var neighbourField = grid.GetField(neighbourPos);
                        var neighbourItem = grid.GetItem(neighbourPos);

                        if (
                            (neighbourField != null && neighbourField.type == "Water")                           //wenn auf dem Feld ein Wasserfeld liegt
                            ||                                                                                   //oder
                            (neighbourItem != null && neighbourItem.type == "WaterOutlet" && neighbourItem.hitpoints == 0) //auf dem Item ein zerstörter Wasserausgang liegt
                        )
                        {
                            Spread(neighbourPos); //dann verbreitet sich Wasser
                            // Stops after the first matching neighbour; later neighbours are not
                            // checked.
                            return;
                        }
                    }
                }
        }

        private void Spread(IntVector2 basePosition)
        {
            foreach (var direction in grid.allDirections)
            {
                var pos = basePosition + direction;
                if (grid.IsValidPosition(pos)) //is Position auf dem Grid
                {
                    var neighbourItem = grid.GetItemIfValid(pos);
                    // Outlets start with hitable false. This branch enables hitting, hits the
                    // outlet, and after the delay spreads water from the outlet's own cell.
                    if (neighbourItem != null && neighbourItem.type == "WaterOutlet" && !neighbourItem.canBeHit) //wenn Wasserausgang und nicht hittable
                    {
                        neighbourItem.hitable = true;
                        hitEntity.Hit(neighbourItem);
                        neighbourItem.After(delay, e =>
                        {
                            Spread(pos); //dann verbreitet sich weiter nach "delay"
                        });
                    }

                    // The new field goes into grid.fields at once, and its own spread follows 0.2
                    // seconds later, so water advances one step per delay.
                    if (IsFree(pos))
                    {
                        var water = Create(pos);
                        grid.fields[pos.x, pos.y] = water;
                        water.After(delay, e =>
                        {
                            Spread(pos);
                        });
                    }
                }
            }
        }

        private bool IsFree(IntVector2 pos)
        {
            // A cell is free when it has no field and every entity there either does not block
            // water or is flagged willBeDestroyedThisFrame. With no entities at all, All returns
            // true.
            return grid.GetField(pos) == null && grid.GetEntitiesAtPosition(pos).All(e => !e.blockWater || e.willBeDestroyedThisFrame);
        }

        public void OnLevelEditorInitBrushes(System.Collections.Generic.List<BrushGroup> brushGroups)
        {
            var outletPrefab = AssetLoader.Load<GameObject>("Entities/WaterOutlet");
            var outletSprite = outletPrefab.GetComponent<SpriteRenderer>().sprite;
            // The outlet brush sprite comes from the loaded outlet prefab's SpriteRenderer, and
            // the brush is added to the Water field group below.
            var outletBrush = new SimpleBrush(Layer.Item, "WaterOutlet", "W", string.Empty, outletSprite, FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed), FilterRule.Create(Layer.Field, null, FilterRule.Type.Allowed)); //Filter Regeln

            brushGroups.AddSimpleBrushGroup(Layer.Field, "Water", "w", outletBrush);
        }

        public void OnLevelEditorInitPossibleObjectives(System.Collections.Generic.List<Objective> possibleObjectives)
        {
            // The objective counts outlets, not water fields.
            possibleObjectives.Add(new Objective { type = "WaterOutlet", autoAmount = true });
        }
    }
}
