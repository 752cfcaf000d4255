/*
 * Builds a level's runtime state from its Level data. Initialize sets up the round and move count,
 * then chooses the board background. CreateEntities turns each text layer into entities, default
 * spawner fields are added when none exist, and items are tagged with the spawning set above them.
 * When dataOnly is false it then runs smart assignment, waits for asset loading and creates views
 * for every pooled entity that lacks one. Each cell's config string is split into a definition and
 * a configuration by the static helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityUtilities;

namespace PuzzleCore
{
    public class InitLevel : Controller
    {
        [Inject]
        private Pool pool;

        [Inject]
        private Grid grid;

        [Inject]
        private Round round;

        [Inject]
        private TrackingData trackingData;

        [Inject]
        private Events events;

        [Inject]
        private SmartAssignment smartAssignment;

        [Inject]
        private ViewFactory viewFactory;

        [Inject]
        private IObjectiveListView objectiveListView;

        [Inject]
        private IMovesView movesView;

        [Inject]
        private MoveSystem moveSystem;

        [Inject]
        private LevelEditor levelEditor;

        [Inject]
        private Configuration config;

        [Inject]
        private ReshuffleSystem reshuffleSystem;

        public IEnumerator Initialize(Level level, int moveCount = -1, bool dataOnly = false)
        {
            round.currentLevel = level;
            round.SetupRound();

            trackingData.StartRound();
            // -1 is the sentinel for "use the level's own move count"; any other value overrides
            // it, e.g. 20 gives 20 moves whatever level.moves says.
            round.availableMoves = moveCount != -1 ? moveCount : level.moves;

            viewFactory.Clear();

            bool levelHasBgPath = !string.IsNullOrEmpty(level.defaultBoardBackgroundPath);
            bool configHasBgPath = !string.IsNullOrEmpty(config.core.defaultBoardBackgroundPath);

            if (levelHasBgPath)
            {
                // A level path takes precedence over the config path, and the text "false" in any
                // letter case sets the path to null instead. If neither path is set, neither
                // branch assigns it.
                viewFactory.defaultBoardBackgroundPath = level.defaultBoardBackgroundPath.ToLower() != "false" ? level.defaultBoardBackgroundPath : null;
            }
            else if (configHasBgPath)
            {
                viewFactory.defaultBoardBackgroundPath = config.core.defaultBoardBackgroundPath.ToLower() != "false" ? config.core.defaultBoardBackgroundPath : null;
            }

            // Order matters: spawners are only added after all entities exist, and spawning sets
            // are assigned after that, so that newly added spawner fields can be seen.
            CreateEntities(level);
            CreateSpawnersIfNeccessary(level.size);
            AssignSpawningSetsToInitialItems(level.size);
            reshuffleSystem.Reset();

            grid.Update();
            events.LevelInitialized();

            // Stops once the data is built, skipping smart assignment, asset loading and view
            // creation.
            if (dataOnly)
            {
                yield break;
            }

            smartAssignment.Assign(grid.items, true);

            yield return events.LoadAssets();

            // The grid is refreshed again after assignment and asset loading, before views are
            // built from the pool.
            grid.Update();

            // create missing views
            foreach (var e in pool)
            {
                if (e.view == null)
                {
                    viewFactory.Create(e);
                }
            }

            viewFactory.CreateBoardView(level.size, grid);    
        }

        public void InitUI()
        {
            if (objectiveListView != null)
            {
                objectiveListView.Init();
            }

            if (movesView != null)
            {
                movesView.Init();
            }
        }

        public void CreateEntities(Level level)
        {
            round.currentLevel = level;

            level.Init();
            this.events.features = level.features;

            // A layer's array position is cast to Layer when entities are created, so this order
            // must match the Layer values for Field, Item and Cover.
            var layers = new[] { level.fields, level.items, level.covers };

            var size = level.size;

            // The pool, all entity groups and the id counter are cleared before creation, so ids
            // restart for each level.
            pool.Clear();
            Group<Entity>.ClearAll();
            Entity.ResetId();

            for (int y = 0; y < size.y; y++)
            {
                for (int layer = 0; layer < layers.Length; layer++)
                {
                    var lines = layers[layer];

                    // A layer that is missing, or that doesn't have exactly size.y lines, is
                    // skipped entirely.
                    if (lines == null || lines.Length != size.y)
                    {
                        continue;
                    }

                    // Text lines run top to bottom while y counts up from the bottom, e.g. with
                    // size.y 9, y = 0 reads lines[8].
                    var line = lines[(size.y - y - 1)];
                    var elements = line != null ? line.Split('|') : Array<string>.Empty;

                    for (int x = 0; x < size.x; x++)
                    {
                        // Cells are separated by '|'; a line with too few cells yields an empty
                        // config string for the remaining columns.
                        CreateEntity((Layer)layer, x, y, x < elements.Length ? elements[x].Trim() : string.Empty);
                    }
                }
            }

            grid.Initialize(size);
        }

        /// <summary>
        /// Returns the part before the first underscore, or else the first character, e.g. "o_3"
        /// gives "o" and "s" gives "s"; an empty string gives null.
        /// </summary>
        public static string GetDefinition(string configString)
        {
            if (configString.Contains("_"))
            {
                return configString.Split('_').FirstOrDefault();
            }

            return !string.IsNullOrEmpty(configString) && configString.Length > 0
                ? configString.Substring(0, 1)
                : null;
        }

        /// <summary>
        /// With an underscore, returns the text after the first part, e.g. "o_3" gives "3"; with
        /// more than two parts, SubArray from index 1 is rejoined with underscores. Without an
        /// underscore, everything after the first character, e.g. "o3" gives "3"; one character
        /// gives null.
        /// </summary>
        public static string GetConfiguration(string configString)
        {
            if (configString.Contains("_"))
            {
                var split = configString.Split('_');

                return split.Length > 2
                    ? string.Join("_", split.SubArray(1, split.Length - 1))
                    : split[1];
            }
            
            return !string.IsNullOrEmpty(configString) && configString.Length > 1
                ? configString.Substring(1)
                : null;
        }

        /// <summary>
        /// Splits the configuration on ':'; null or empty configurations give null.
        /// </summary>
        public static string[] SplitConfiguration(Entity e)
        {
            return !string.IsNullOrEmpty(e.configuration)
                ? e.configuration.Split(':')
                : null;
        }

        /// <summary>
        /// The Init event for the layer is expected to set e.type; if none sets it, null is
        /// returned and the entity isn't added to the pool. Both position and move target start at
        /// the cell.
        /// </summary>
        public Entity CreateEntity(Layer layer, int x, int y, string configString)
        {
            var e = pool.CreateEntity();
            e.layer = layer;
            e.position = new Vector2(x, y);
            e.move.target = new IntVector2(x, y);

            e.definition = GetDefinition(configString);
            e.configuration = GetConfiguration(configString);

            if (layer == Layer.Field)
            {
                this.events.InitField(e);
            }
            else if (layer == Layer.Item)
            {
                this.events.InitItem(e);
            }
            else if (layer == Layer.Cover)
            {
                this.events.InitCover(e);
            }

            if (e.type == null)
            {
                return null;
            }

            // turn off smart assignment when level editor is active
            if (levelEditor.inEditMode)
            {
                e.needsSmartAssignment = false;
            }

            pool.Add(e);

            return e;
        }

        /// <summary>
        /// Runs only when no entity has spawning data. For each column, rows size.y - 1 down to 1
        /// are checked for a blocking field; because of the pre-decrement row 0 is never checked. A
        /// column with no blocking field gets a spawner field "s" one row above the level. For
        /// example, on an 8 by 9 level the spawners go at y = 9, and the grid grows once to 8 by
        /// 10.
        /// </summary>
        private void CreateSpawnersIfNeccessary(IntVector2 levelSize)
        {
            var noSpawners = pool.entities.All(a => a.spawning == null);
            
            if (noSpawners)
            {
                for (int col = 0; col < levelSize.x; col++)
                {
                    var foundBlocking = false;
                    var checkRowForBlockFieldsAtColumn = levelSize.y;
                    while (!foundBlocking && --checkRowForBlockFieldsAtColumn > 0)
                    {
                        var field = grid.GetField(col, checkRowForBlockFieldsAtColumn);
                        foundBlocking = field != null && field.blocking;
                    }

                    if (foundBlocking == false)
                    {
                        if (grid.size.y == levelSize.y)
                        {
                            grid.Initialize(new IntVector2(grid.size.x, grid.size.y + 1));
                        }

                        CreateEntity(Layer.Field, col, levelSize.y, "s");
                    }
                }

                grid.Update();
            }
        }

        /// <summary>
        /// The first pass walks each column top down, remembering the id of the latest spawner
        /// field at or above each row and stamping it on items. The second pass gives any item left
        /// without a set the set of the nearest reachable cell in the same row.
        /// </summary>
        public void AssignSpawningSetsToInitialItems(IntVector2 size)
        {
            var setForPosition = new int[size.x, size.y];

            for (int column = 0; column < size.x; column++)
            {
                var setId = -1;

                for (int row = size.y - 1; row >= 0; row--)
                {
                    var field = grid.fields[column, row];

                    if (field != null && field.spawning != null)
                    {
                        setId = field.spawning.id;
                    }

                    var item = grid.items[column, row];

                    if (item != null && setId != -1)
                    {
                        item.spawnedBy = setId;
                    }

                    setForPosition[column, row] = setId;
                }
            }

            for (int x = 0; x < size.x; x++)
            {
                for (int y = size.y - 1; y >= 0; y--)
                {
                    if (setForPosition[x, y] == -1)
                    {
                        var item = grid.items[x, y];

                        if (item != null)
                        {
                            foreach (var otherX in AlternateLeftAndRight(x, y, size.x))
                            {
                                var setId = setForPosition[otherX, y];

                                if (setId != -1)
                                {
                                    item.spawnedBy = setId;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields x + 1, x - 1, x + 2, x - 2 and so on within the row, with each direction stopping
        /// for good at the first blocking cell, which is itself not yielded. For example, x = 2 on
        /// a width of 5 with nothing blocking gives 3, 1, 4, 0.
        /// </summary>
        private IEnumerable<int> AlternateLeftAndRight(int x, int y, int xMax)
        {
            var goLeft = true;
            var goRight = true;

            for (int deltaX = 1; deltaX < xMax; deltaX++)
            {
                if (x + deltaX < xMax)
                {
                    if (IsBlocking(x + deltaX, y))
                    {
                        goRight = false;
                    }

                    if (goRight)
                    {
                        yield return x + deltaX;
                    }
                }

                if (x - deltaX >= 0)
                {
                    if (IsBlocking(x - deltaX, y))
                    {
                        goLeft = false;
                    }

                    if (goLeft)
                    {
                        yield return x - deltaX;
                    }
                }
            }
        }

        private bool IsBlocking(int x, int y)
        {
            // A cell counts as blocking when any entity on any layer there is blocking.
            return this.grid.GetEntitiesAtPosition(x, y).Any(a => a != null && a.blocking);
        }
    }
}
