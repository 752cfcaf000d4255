/*
 * Turns fields defined "h" or "r" into heat fields that absorb hits until their hitpoints reach
 * zero and then stay heated. While a field is heated, an item destroyed on it has its replacement
 * cooked. That replacement is either a new item that took its place, which later gets a Destroyed
 * trigger, or a fresh pooled gem built from the destroyed one. Each cooked item is held still
 * briefly and then checked for a match at its cell. Fields defined "r" go back to unheated with
 * their starting hitpoints after each cooking. The class also supplies editor brushes, objectives
 * and views.
 */
using System;
using System.Collections.Generic;

namespace PuzzleCore
{
    public class HeatField : Feature
    {
        [Inject]
        private Grid grid;

        [Inject]
        private Pool pool;

        [Inject]
        private ViewFactory viewFactory;

        [Inject]
        private HitEntity hitEntity;

        [Inject]
        private Gem gemFeature;

        [Inject]
        private Events events;

        [Inject]
        private FindMatches findMatches;

        [Inject]
        private ProcessMatchesSystem processMatchesSystem;

        [Inject]
        private LevelEditorViewConfig levelEditorViewConfig;

        [Inject]
        private Round round;

        [Inject]
        private BoardView boardView;

        /// <summary>
        /// The smoke effect is loaded lazily and created as a child of the field view whenever an
        /// item is cooked.
        /// </summary>
        private readonly AssetProxy<UnityEngine.GameObject> smokePrefab = AssetLoader.LoadLater("FX/fx_smoke");

        public void OnInitField(Entity e)
        {
            if (e.definition == "h" || e.definition == "r")
            {
                e.type = "HeatField";
                e.color = EntityColor.None;
                // Only "r" fields reset after cooking. Hitpoints come from the configuration with
                // a default of 1, so configuration "3" gives hitpoints 3 and prefab "HeatField3".
                e.heatFieldComponent.resetFieldAfterCooked = e.definition == "r";
                e.triggerByHitting = true;
                e.destroyOnZeroHitpoints = false;
                e.hitpoints = e.ParseConfiguration(1);
                e.prefab = "HeatField" + e.hitpoints;
            }
        }

        /// <summary>
        /// Returns true for every trigger on a heat field, so these triggers count as handled here.
        /// A Hitpoint trigger that leaves 0 hitpoints heats the field. Every other trigger just
        /// clears the triggered flag so the field can fire again.
        /// </summary>
        public bool OnTrigger(Entity triggered, TriggerType trigger)
        {
            if (IsHeatField(triggered))
            {
                if (trigger == TriggerType.Hitpoint && triggered.hitpoints == 0)
                {
                    triggered.objectiveType = "HeatFieldHeated";
                    triggered.heatFieldComponent.heatedUp = true;
                    // Remembers the item sitting on the field when it heated up. OnEntityDestroyed
                    // skips that item, so the hit that heats the field does not also cook it.
                    triggered.heatFieldComponent.triggeredHeat = grid.GetItem(triggered.gridPosition);
                }
                else
                {
                    triggered.triggered = false;
                    // ignore triggers
                }

                return true;
            }

            return false;
        }

        public void OnEntityDestroyed(Entity destroyed)
        {
            if (destroyed.layer != Layer.Item)
            {
                return;
            }

            // Picks the replacement in order: a non-moving entity already standing on the same
            // cell, then the destroyed entity's replaceBy, then the destroyed entity itself.
            var replacement = FindNewItemAtGridPos(destroyed) ?? destroyed.replaceBy ?? destroyed;
            
            var heatField = grid.GetEntity(Layer.Field, destroyed.gridPosition);

            // Nothing happens unless a heated heat field lies under the cell and the replacement
            // is not the item recorded when the field heated.
            if (heatField == null || !heatField.heatFieldComponent.heatedUp ||
                heatField.heatFieldComponent.triggeredHeat == replacement
            ) // it was destroyed by the field that's always on
            {
                return;
            }

            var heatFieldComponent = heatField.heatFieldComponent;

            // Colorless items are cooked only when they react to being destroyed. Items already
            // marked CookedGem are skipped so they are not cooked twice.
            if (replacement.color == EntityColor.None && !replacement.triggerByDestroying)
            {
                // ignore any new item that is not a gem and should not be triggered by destroying
                return;
            }
            else if (replacement.objectiveType == "CookedGem")
            {
                return;
            }

            if (heatField.view)
            {
                Obj.CreateGameObject(smokePrefab, heatField.view.gameObject, UnityEngine.Vector3.zero, default(UnityEngine.Quaternion));
            }

            // trigger effect
            if (replacement == destroyed)
            {
                // unfortunately we can not destroy the entity, so we keep the destroyed entity and replace its prefab
                replacement = CreateCookedGem(replacement);
            }
            else
            {
                // just set new objective type on replacement
                replacement.objectiveType = "CookedGem";
                // wait until new item has arrived
                replacement.After(0.3f, TriggerNewItem);
            }

            // Both paths end here, so every cooked item gets the pause-and-match check.
            AvoidTricklingAndCheckForMatchAfter(replacement);

            if (heatFieldComponent.resetFieldAfterCooked)
            {
                ResetHeatField(heatField);
            }
        }

        /// every now and then new items are still trickling down after a big chain reaction
        /// I don't know why this happens, but I solve it like that
        private void AvoidTricklingAndCheckForMatchAfter(Entity item)
        {
            item.move.active = true;
            item.After(0.6f, e =>
            {
                e.move.active = false;
                var match = findMatches.FindMatchAtPosition(e.gridPosition, grid.items, false, false);
                if (match != null)
                {
                    processMatchesSystem.ProcessMatches(new List<Match> { match });
                }
            });
        }

        /// <summary>
        /// Builds a plain gem entity with definition "o" and the destroyed item's color, so color 4
        /// becomes configuration "4". It then lets the Gem feature initialise it before marking it
        /// as a cooked gem with its own prefab. The gem starts and targets the destroyed cell, so
        /// it does not fall in. Its view is created before the destroyed item's view is removed.
        /// </summary>
        private Entity CreateCookedGem(Entity destroyed)
        {
            var replacement = pool.CreateEntity();
            // build regular entity
            replacement.definition = "o";
            replacement.configuration = ((int)destroyed.color).ToString();
            replacement.layer = Layer.Item;
            replacement.move.target = destroyed.gridPosition;
            replacement.position = destroyed.gridPosition;
            gemFeature.OnInitItem(replacement);

            replacement.objectiveType = "CookedGem";
            replacement.prefab = "CookedGem";
            replacement.canBeReshuffled = false;
            viewFactory.Create(replacement);
            if (destroyed.view)
            {
                // remove old view first, if it is not destroyed yet
                Obj.Destroy(destroyed.view);
            }

            return replacement;
        }

        private Entity FindNewItemAtGridPos(Entity destroyed)
        {
            // Scans every pooled entity and returns the first one on the same layer and cell that
            // is not moving, or null if none is found.
            for (var i = 0; i < pool.entities.Count; i++)
            {
                var entity = pool.entities[i];
                if (entity.layer == destroyed.layer && entity != destroyed && !entity.move.active && entity.gridPosition == destroyed.gridPosition)
                {
                    return entity;
                }
            }
            return null;
        }

        private void ResetHeatField(Entity field)
        {
            field.heatFieldComponent.heatedUp = false;
            // Restores the hitpoints from the configuration, with a default of 1, so the field has
            // to be hit down to zero again before it cooks the next item.
            field.hitpoints = field.ParseConfiguration(1);
            field.triggered = false;
        }

        private void TriggerNewItem(Entity newItem)
        {
            // Fires the Destroyed trigger only once per item, and not for an item already
            // scheduled for destruction this frame.
            if (!newItem.willBeDestroyedThisFrame && !newItem.triggered)
            {
                newItem.triggered = true;
                events.Trigger(newItem, TriggerType.Destroyed);
            }
        }

        private bool IsHeatField(Entity e)
        {
            return e != null && e.type == "HeatField";
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            AddBrushGroup(brushGroups, "HeatField", "h");
            AddBrushGroup(brushGroups, "HeatFieldReset", "r");
        }

        private void AddBrushGroup(List<BrushGroup> brushGroups, string name, string definition)
        {
            var brushes = new List<ABrush>();
            // "h" uses the heat field view and any other definition uses the reset view. The
            // HitpointsView sprites supply one brush per hitpoint level.
            var viewPrefab = definition == "h" ? levelEditorViewConfig.heatfieldView : levelEditorViewConfig.heatfieldResetView;
            var view = viewPrefab.GetComponent<HitpointsView>();

            for (var i = 1; i < view.sprites.Length; i++)
            {
                // Brushes start at sprite 1 and put the loop index in the configuration. With four
                // sprites the editor offers fields with 1, 2 and 3 hitpoints.
                brushes.Add(new SimpleBrush(Layer.Field, name, definition, i.ToString(), view.GetSprite(i)));
            }

            var brushGroup = new BrushGroup(name, view.GetSprite(1), brushes);
            brushGroups.Add(brushGroup);
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
            possibleObjectives.Add(new Objective
            {
                type = "HeatFieldHeated",
            });

            // The CookedGem objective is offered once for a random color and once for each actual
            // color, and always through Ensure.
            possibleObjectives.Ensure(new Objective
            {
                color = EntityColor.Random,
                type = "CookedGem"
            });

            foreach (var color in EntityColorExtensions.GetActualColors())
            {
                possibleObjectives.Ensure(new Objective
                {
                    color = color,
                    type = "CookedGem"
                });
            }
        }

        public void OnLevelEditorInitField(Entity e)
        {
            if (IsHeatField(e))
            {
                // Editor views use the same prefab choice as AddBrushGroup. The view keeps a back
                // reference to its entity.
                var prefab = e.definition == "h" ? levelEditorViewConfig.heatfieldView : levelEditorViewConfig.heatfieldResetView;
                e.view = Obj.Create<EntityView>(prefab, boardView, e.position);
                e.view.entity = e;
            }
        }
    }
}
