/*
 * Offers heat fields that need no heating: any gem standing on a heat field is turned in place
 * into a cooked gem. Other items that react to destruction are hit once. Fields with either
 * definition "h" or "r" are set up alike, with no hitpoints and no reset. Once fields have been
 * seen, every item already on the grid is checked when assets finish loading, with no steam. From
 * then on each item is checked as it arrives, unless it is part of one of the swapper's current
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PuzzleCore
{
    [RequiresFeatures(typeof (Swapper))]
    public class HeatFieldCookOnTop : Feature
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
        private Round round;

        [Inject]
        private Swapper swapper;

        /// <summary>
        /// Set while fields are initialised and read by both entry points, so levels without heat
        /// fields skip all the checks.
        /// </summary>
        private bool levelHasHeatFields;

        [Inject]
        private LevelEditorViewConfig levelEditorViewConfig;

        private readonly AssetProxy<UnityEngine.GameObject> smokePrefab = AssetLoader.LoadLater("FX/fx_smoke");

        public void OnInitField(Entity e)
        {
            if (e.definition == "h" || e.definition == "r")
            {
                e.type = "HeatField";
                e.color = EntityColor.None;
                // Both "h" and "r" fields get 0 hitpoints and no reset, and always use the
                // "HeatField1" prefab.
                e.heatFieldComponent.resetFieldAfterCooked = false;
                e.destroyOnZeroHitpoints = false;
                e.hitpoints = 0;
                e.prefab = "HeatField" + 1;

                levelHasHeatFields = true;
            }
        }

        public void OnAssetsLoaded()
        {
            if (levelHasHeatFields)
            {
                // update initial state
                foreach (var item in grid.items)
                {
                    if (item != null)
                    {
                        Execute(item, false);
                    }
                }
            }
        }

        public void OnEntityArrived(Entity item)
        {
            // Entities belonging to any of the swapper's current matches are left alone on
            // arrival.
            if (levelHasHeatFields && !swapper.matches.SelectMany(m => m.entities).Contains(item))
            {
                Execute(item, true);
            }
        }

        private void Execute(Entity item, bool showSteam)
        {
            var field = grid.GetFieldIfValid(item.gridPosition);
            if (IsHeatField(field))
            {
                // A gem is converted only once. Non-gems are hit only when they react to being
                // destroyed, and other items are ignored.
                if (item.type == "Gem" && item.objectiveType != "CookedGem")
                {
                    ConvertToCookedGem(item, field, showSteam);
                }
                else if (item.triggerByDestroying)
                {
                    hitEntity.Hit(item, 1);
                }
            }
        }

        private void ConvertToCookedGem(Entity item, Entity field, bool showSteam)
        {
            // Steam needs the smoke asset to have finished loading and the field to have a view,
            // so the initial pass never shows it.
            if (showSteam && smokePrefab.finishedLoading && field.view)
            {
                Obj.CreateGameObject(smokePrefab, field.view.gameObject, UnityEngine.Vector3.zero, default(UnityEngine.Quaternion));
            }

            if (item.view)
            {
                // The old view is destroyed and cleared first, so the ViewFactory.Create call
                // below builds a fresh one from the CookedGem prefab for the same entity.
                Obj.Destroy(item.view);
                item.view = null;
            }
            
            item.objectiveType = "CookedGem";
            item.prefab = "CookedGem";
            item.canBeReshuffled = false;
            viewFactory.Create(item);
        }

        private bool IsHeatField(Entity e)
        {
            return e != null && e.type == "HeatField";
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            AddBrushGroup(brushGroups, "HeatField", "h");
        }

        private void AddBrushGroup(List<BrushGroup> brushGroups, string name, string definition)
        {
            var brushes = new List<ABrush>();
            var viewPrefab = levelEditorViewConfig.heatfieldView;
            var view = viewPrefab.GetComponent<HitpointsView>();

            // The only brush has configuration "0" and uses sprite 3 both for itself and as the
            // group icon, so the view needs at least four sprites.
            brushes.Add(new SimpleBrush(Layer.Field, name, definition, "0", view.GetSprite(3)));

            var brushGroup = new BrushGroup(name, view.GetSprite(3), brushes);
            brushGroups.Add(brushGroup);
        }

        public virtual void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
            // Like the reset-style heat field, it registers CookedGem objectives for a random
            // color and for each actual color through Ensure.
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
    }
}
