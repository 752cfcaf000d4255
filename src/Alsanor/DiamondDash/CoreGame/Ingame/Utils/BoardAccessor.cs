/*
 * Static queries over a Grid: random picks, gem collection, neighbour lookup by offset patterns,
 * spawners, rows and columns, diamonds, grouping by color, and turning level definition strings
 * into color grids. Gems are items whose type is "Gem". Several scans stop below the top item row
 * (y < size.y - 1), while others cover the full height. Square-ring offset patterns for distances
 * 1 to 10 are built once by the static constructor and reused by distance lookups. Many queries
 * fill a caller-supplied collection passed by ref, and wrapper overloads allocate that collection
 * for the caller.
 */
using System;
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils {
    using UnityEngine;

    public static class BoardAccessor {
        public delegate bool EntityValidator(Entity entity);

        /// <summary>
        /// The four orthogonal neighbours only; diagonals are not included.
        /// </summary>
        private static readonly IntVector2[] gemNeighborOffset = {
            new IntVector2 (0, -1),
            new IntVector2 (-1, 0),
            new IntVector2 (1, 0),
            new IntVector2 (0, 1)
        };

        /// <summary>
        /// Rings are cached only for distances 1 to 10. Any other nonzero distance logs a warning
        /// and adds nothing.
        /// </summary>
        private const int CachedMaxDistance = 10;

        /// <summary>
        /// Maps a distance i to the offsets of the square ring exactly i cells away (by Chebyshev
        /// distance). The centre and the inner rings are not included.
        /// </summary>
        private static readonly Dictionary<int, IntVector2[]> _cachedRectangleNeighbouringDictionary;

        /// <summary>
        /// Each ring holds 8i offsets: the top and bottom rows give 2(2i+1) and the two side
        /// columns without corners give 2(2i-1). For i = 1, the loops produce (-1,1), (-1,-1),
        /// (0,1), (0,-1), (1,1), (1,-1), then (1,0) and (-1,0).
        /// </summary>
        static BoardAccessor() {
            _cachedRectangleNeighbouringDictionary = new Dictionary<int, IntVector2[]> ();

            for (int i = 1; i <= CachedMaxDistance; i++) {
                var rectangleNeighbouringPattern = new IntVector2[i * 8];
                var neighbourListIndex = 0;

                for (int j = -i; j <= i; j++) {
                    rectangleNeighbouringPattern [neighbourListIndex] = new IntVector2 (j, i);
                    ++neighbourListIndex;

                    rectangleNeighbouringPattern [neighbourListIndex] = new IntVector2 (j, -i);
                    ++neighbourListIndex;
                }

                for (int j = -i + 1; j <= i - 1; j++) {
                    rectangleNeighbouringPattern [neighbourListIndex] = new IntVector2 (i, j);
                    ++neighbourListIndex;

                    rectangleNeighbouringPattern [neighbourListIndex] = new IntVector2 (-i, j);
                    ++neighbourListIndex;
                }

                _cachedRectangleNeighbouringDictionary [i] = rectangleNeighbouringPattern;
            }
        }

        /// <summary>
        /// Returns null when the randomly chosen cell is empty, and the cell may hold a non-gem.
        /// The top row is never chosen.
        /// </summary>
        public static Entity GetRandomEntity(Grid grid) {
            return grid.GetItem(GetRandomEntityPosition(grid));
        }

        public static Entity GetRandomGem(Grid grid) {
            var gems = GetAllGems (grid);
            // UnityEngine.Random.Range with int arguments excludes the maximum, so the index stays
            // in [0, Count). An empty list yields null.
            return gems.Count > 0 ? gems [UnityEngine.Random.Range (0, gems.Count)] : null;
        }

        public static Entity GetRandomValidGem (Grid grid, EntityValidator validator) {
            var gems = GetAllValidGems (grid, validator);
            return gems.Count > 0 ? gems [UnityEngine.Random.Range (0, gems.Count)] : null;
        }

        /// <summary>
        /// Scans row by row from the bottom, left to right, and leaves out the top row at y =
        /// size.y - 1.
        /// </summary>
        public static List<Entity> GetAllGems (Grid grid) {
            var list = new List<Entity> ();
            for (var y = 0; y < grid.size.y - 1; y++) {
                for (var x = 0; x < grid.size.x; x++) {
                    var item = grid.items[x, y];
                    if (item != null && item.type == "Gem") {
                        list.Add (item);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The validator is called only for non-null items of type "Gem", so it never receives
        /// null.
        /// </summary>
        public static List<Entity> GetAllValidGems (Grid grid, EntityValidator validator) {
            var list = new List<Entity> ();
            for (var y = 0; y < grid.size.y - 1; y++) {
                for (var x = 0; x < grid.size.x; x++) {
                    var item = grid.items[x, y];
                    if (item != null && item.type == "Gem" && validator (item)) {
                        list.Add (item);
                    }
                }
            }
            return list;
        }

        public static HashSet<Entity> GetDirectNeighbourGemsOfGem(Grid grid, Entity gem) {
            var result = new HashSet<Entity>();
            GetDirectNeighbourGemsOfGem(grid, gem, ref result);
            return result;
        }

        /// <summary>
        /// Adds the up to four orthogonal gem neighbours to an existing, non-null set. Entries
        /// already in the set are kept, and the gem itself is not added.
        /// </summary>
        public static void GetDirectNeighbourGemsOfGem (Grid grid, Entity gem, ref HashSet<Entity> result) {
            if (result == null) {
                throw new ArgumentNullException("result", "Argument should be intialized");
            }
            GetNeighbourGemsOfGem(grid, gem, gemNeighborOffset, ref result);
        }

        /// <summary>
        /// Distance 0 yields only the gem itself. Any other distance yields the gems on that one
        /// ring, not the filled square around the gem.
        /// </summary>
        public static HashSet<Entity> GetNeighbourGemsOfGemByDistance(Grid grid, Entity gem, int distance) {
            var result = new HashSet<Entity>();
            GetNeighbourGemsOfGemByDistance(grid, gem, distance, ref result);
            return result;
        }

        /// <summary>
        /// Distance 0 adds the gem without checking its type. For cached distances, out-of-grid
        /// offsets are skipped by GetNeighbourGemsOfGem.
        /// </summary>
        public static void GetNeighbourGemsOfGemByDistance (Grid grid, Entity gem, int distance, ref HashSet<Entity> result) {
            if (distance == 0) {
                result.Add(gem);
                return;
            }

            if (_cachedRectangleNeighbouringDictionary.ContainsKey(distance)) {
                var rectangleNeighbouringPattern = _cachedRectangleNeighbouringDictionary[distance];
                GetNeighbourGemsOfGem(grid, gem, rectangleNeighbouringPattern, ref result);
            }
            else {
                Debug.LogWarning("GetNeighbourGemsOfGemByDistance: Distance " + distance + " not available and not cached");
            }
        }

        /// <summary>
        /// Adds each pattern offset to item.gridPosition. Offsets that fall outside the grid, empty
        /// cells and non-gems are skipped, and the item itself is added only if the pattern
        /// contains (0,0). An empty pattern throws ArgumentNullException.
        /// </summary>
        public static void GetNeighbourGemsOfGem (Grid grid, Entity item, IntVector2[] neighbouringPattern, ref HashSet<Entity> result) {
            if (result == null) {
                throw new ArgumentNullException("result", "Argument should be intialized");
            }
            if (neighbouringPattern.Length == 0) {
                throw new ArgumentNullException("neighbouringPattern", "NeighbourPattern is invalid");
            }
            var gridPosition = item.gridPosition;
            for (var i = 0; i < neighbouringPattern.Length; i++) {
                var newPosition = gridPosition + neighbouringPattern[i];
                if (grid.IsValidPosition(newPosition)) {
                    var entity = grid.GetItem(newPosition);
                    if (entity != null && entity.type == "Gem" && !result.Contains(entity)) {
                        result.Add(entity);
                    }
                }
            }
        }
        /// <summary>
        /// x lies in [0, size.x) and y in [0, size.y - 1), because the int Range excludes its
        /// maximum. For size (7, 9), y ranges over 0 to 7.
        /// </summary>
        public static IntVector2 GetRandomEntityPosition (Grid grid) {
            return new IntVector2 (UnityEngine.Random.Range (0, grid.size.x), UnityEngine.Random.Range (0, grid.size.y - 1));
        }

        public static HashSet<Entity> GetNeighbourGemsOfGemGroup(Grid grid, GemGroup group, bool includeGroup = false) {
            var result = new HashSet<Entity>();
            GetNeighbourGemsOfGemGroup(grid, group, includeGroup, ref result);
            return result;
        }

        /// <summary>
        /// The first pass collects the direct neighbours of every member, which also picks up
        /// members that are adjacent to each other. The second pass then either adds all members or
        /// removes them. When includeGroup is false, every member is removed, including any the
        /// caller placed in the set before the call.
        /// </summary>
        public static void GetNeighbourGemsOfGemGroup(Grid grid, GemGroup group, bool includeGroup, ref HashSet<Entity> result) {
            if (result == null) {
                throw new ArgumentNullException("result", "Argument should be intialized");
            }
            for (var i = 0; i < group.Items.Length; i++) {
                GetDirectNeighbourGemsOfGem(grid, group.Items[i], ref result);
            }
            for (var i = 0; i < group.Items.Length; i++) {
                var gem = group.Items[i];

                if (includeGroup) {
                    if (!result.Contains(gem)) {
                        result.Add(gem);
                    }
                }
                else {
                    if (result.Contains(group.Items [i]) && result.Contains(gem)) {
                        result.Remove(gem);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same active flag to every spawner found in grid.fields.
        /// </summary>
        public static void SetSpawnerActive(Grid grid, bool active) {
            var spawnList = GetSpawnEntityList (grid);
            for (var i = 0; i < spawnList.Count; i++) {
                spawnList [i].spawning.active = active;
            }
        }

        /// <summary>
        /// Scans grid.fields, not grid.items, one column at a time from x = 0, and bottom to top
        /// within each column. Each column's spawners therefore appear in order of increasing x.
        /// </summary>
        public static List<Entity> GetSpawnEntityList (Grid grid) {
            if (grid == null) {
                throw new ArgumentNullException("grid", "Grid is invalid!");
            }
            var entities = new List<Entity>();
            for (var x = 0; x < grid.fields.GetLength(0); x++) {
                for (var y = 0; y < grid.fields.GetLength(1); y++) {
                    var entity = grid.fields[x, y];
                    if (entity != null && entity.type == "Spawner") {
                        entities.Add(entity);
                    }
                }
            }
            return entities;
        }

        /// <summary>
        /// With the default false, each found item is inserted at the front, so the list runs top
        /// to bottom. For example, items at heights 0, 1 and 2 come back as [2, 1, 0]. All heights,
        /// including the top row, are read.
        /// </summary>
        public static List<Entity> GetItemsAtColumn(Grid grid, IntVector2 pos, bool sortedDownToUp = false) {
            return GetItemsAtColumn(grid, pos.x, sortedDownToUp);
        }

        public static List<Entity> GetItemsAtColumn(Grid grid, int column, bool sortedDownToUp) {
            if (grid == null) {
                throw new ArgumentNullException("grid", "Grid is invalid!");
            }
            var entities = new List<Entity>();
            for (var y = 0; y < grid.items.GetLength(1); y++) {
                var entity = grid.items[column, y];
                if (entity != null) {
                    if (sortedDownToUp) {
                        entities.Add(entity);
                    }
                    else {
                        entities.Insert(0, entity);
                    }
                }
            }
            return entities;
        }

        public static List<Entity> GetItemsAtRow(Grid grid, IntVector2 pos, bool sortedLeftToRight) {
            return GetItemsAtRow(grid, pos.y, sortedLeftToRight);
        }

        /// <summary>
        /// The row index must be within the items array. With sortedLeftToRight false, the result
        /// runs right to left because each found item is inserted at index 0.
        /// </summary>
        public static List<Entity> GetItemsAtRow(Grid grid, int row, bool sortedLeftToRight) {
            if (grid == null) {
                throw new ArgumentNullException("grid", "Grid is invalid!");
            }
            var entities = new List<Entity>();
            for (var x = 0; x < grid.items.GetLength(0); x++) {
                var entity = grid.items[x, row];
                if (entity != null) {
                    if (sortedLeftToRight) {
                        entities.Add(entity);
                    }
                    else {
                        entities.Insert(0, entity);
                    }
                }
            }
            return entities;
        }

        /// <summary>
        /// Covers the whole items array, top row included, and keeps whatever
        /// SpawnDiamondsSystem.IsDiamondEntity accepts, whatever the entity's type.
        /// </summary>
        public static List<Entity> GetAvailableDiamondEntities(Grid grid) {
            var result = new List<Entity>();
            for (var x = 0; x < grid.items.GetLength(0); x++) {
                for (var y = 0; y < grid.items.GetLength(1); y++) {
                    var entity = grid.items[x, y];
                    if (entity != null) {
                        var isDiamondEntity = SpawnDiamondsSystem.IsDiamondEntity(entity);
                        if (isDiamondEntity) {
                            result.Add(entity);
                        }
                    }
                }
            }
            return result;
        }

        public static Dictionary<EntityColor, List<Entity>> GroupGemsByColor(Grid grid) {
            return GroupGemsByColor(grid, new List<EntityColor>() { EntityColor.Blue, EntityColor.Green, EntityColor.Purple, EntityColor.Red, EntityColor.Yellow });
        }

        /// <summary>
        /// Every requested color gets a list, even when no gem of that color exists. Each list is
        /// sized for all gem cells, size.x * (size.y - 1). Passing false to the overload below
        /// drops gems whose color is not requested.
        /// </summary>
        public static Dictionary<EntityColor, List<Entity>> GroupGemsByColor(Grid grid, List<EntityColor> availableColors) {
            var result = new Dictionary<EntityColor, List<Entity>>();
            for (var i = 0; i < availableColors.Count; i++) {
                result [availableColors [i]] = new List<Entity>(grid.size.x * (grid.size.y - 1));
            }
            GroupGemsByColor (grid, ref result, false);
            return result;
        }

        /// <summary>
        /// Appends to existing lists without clearing them. When allowListEnhanchement is true, a
        /// missing color gets a new list; when it is false, gems of that color are skipped. The
        /// scan runs column by column and excludes the top row.
        /// </summary>
        public static void GroupGemsByColor(Grid grid, ref Dictionary<EntityColor, List<Entity>> result, bool allowListEnhanchement = true) {
            for (var x = 0; x < grid.size.x; x++) {
                for (var y = 0; y < grid.size.y - 1; y++) {
                    var entity = grid.items[x, y];
                    if (entity != null && entity.type == "Gem") {
                        if (!result.ContainsKey(entity.color)) {
                            if (allowListEnhanchement)
                                result[entity.color] = new List<Entity>();
                            else
                                continue;
                        }
                        result[entity.color].Add(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is added for EntityColor.None. Unlike GetAllGems, this scans the full height,
        /// top row included, and it appends to the given list.
        /// </summary>
        public static void CollectAllGemsOfSameColor(Grid grid, EntityColor color, ref List<Entity> list) {
            if (color != EntityColor.None) {
                for (var y = 0; y < grid.size.y; y++) {
                    for (var x = 0; x < grid.size.x; x++) {
                        var item = grid.items[x, y];
                        if (item != null && item.type == "Gem" && item.color == color) {
                            list.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Codes must already be trimmed, and any other code throws ArgumentOutOfRangeException
        /// with the code passed as the parameter name.
        /// </summary>
        public static EntityColor DefinitionToColor(string definition) {
            switch (definition) {
                case "o1":
                    return EntityColor.Red;
                case "o2":
                    return EntityColor.Green;
                case "o3":
                    return EntityColor.Blue;
                case "o4":
                    return EntityColor.Yellow;
                case "o5":
                    return EntityColor.Purple;
                default:
                    throw new ArgumentOutOfRangeException(definition);
            }
        }

        /// <summary>
        /// Each string is one row, split on '|' with every code trimmed. The result is indexed
        /// [column, height]. In the loops, x walks the strings (rows) and y walks the codes
        /// (columns). An empty array throws when the first row is read.
        /// </summary>
        public static EntityColor[,] ConvertLevelFieldDefinitionToEntityColorGrid(string[] fieldDefinitionStrings, bool invertOrder = true) {
            var stringGrid = new List<List<string>>();

            foreach (var row in fieldDefinitionStrings) {
                var values = row.Split('|');
                var valueList = new List<string>();
                foreach (var value in values) {
                    valueList.Add(value.Trim());
                }
                stringGrid.Add(valueList);
            }

            // The width comes from the first row only. A longer later row runs past the array, and
            // a shorter one leaves cells at the enum's default value.
            var colorGrid = new EntityColor[stringGrid[0].Count, stringGrid.Count];

            for (var x = 0; x < stringGrid.Count; x++) {
                for (var y = 0; y < stringGrid[x].Count; y++) {
                    // With invertOrder, string x lands at height Count - 1 - x. For 8 strings,
                    // string 0, code 2 goes to [2, 7] and string 7 goes to height 0.
                    var heightPosition = invertOrder ? stringGrid.Count - 1 - x : x;
                    var color = DefinitionToColor(stringGrid[x][y]);
                    colorGrid[y, heightPosition] = color;
                }
            }
            return colorGrid;
        }
    }
}
