/*
 * Splits the board into rectangular trickling areas when the loaded level enables multiple areas.
 * Otherwise it returns the default areas for the grid size. OnCreateGridAreas scans for cells
 * holding an item, and CrawlAreaAt grows a rectangle from each one. Every claimed position goes
 * into a shared dictionary so that later scans skip it. When there are several rectangles, they
 * are padded by one cell, flagged self-contained when every side lies on the board edge or on
 * empty or spawning fields, then merged; a lone survivor is stretched to the whole board. Each
 * final area then gets a flow direction, and the level editor hook exposes the MultipleAreas
 * toggle.
 */
using System.Linq;
using PuzzleCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
    [RequiresFeatures(typeof(TricklingSystem), typeof(DirectionalTrickling))]
    public class DetectTricklingArea : Feature
    {
        [Inject] private Grid grid;
        [Inject] private DirectionalTrickling directionalTrickling;
        [Inject] private Round round;
        [Inject] private Events events;

        /// <summary>
        /// Returns false until a level config is loaded, so OnCreateGridAreas falls back to the
        /// default areas in that case too.
        /// </summary>
        public bool IsConfigured()
        {
            return round.IsLevelConfigLoaded() && round.currentLevel.tricklingConfig.MultipleAreas;
        }

        /// <summary>
        /// Returns the computed areas only when configured and at least one area results; every
        /// other path returns TricklingAreas.MakeDefault(grid.size).
        /// </summary>
        public TricklingAreas OnCreateGridAreas()
        {
            if (IsConfigured())
            {
                var result = new TricklingAreas();
                var thinAreasMap = new System.Collections.Generic.Dictionary<IntVector2, TricklingArea>();
                // Width and height come from grid.fields, but grid.items is read at the same
                // indices below, so both arrays are indexed with the same bounds.
                var width = grid.fields.GetLength(0);
                var height = grid.fields.GetLength(1);
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var pos = new IntVector2(x, y);
                        var item = grid.items[x, y];
                        // A position already in the map was claimed by an earlier crawl, so each
                        // crawl starts at the lowest row, then leftmost column, of cells not yet
                        // claimed.
                        if (!thinAreasMap.ContainsKey(pos) && item != null)
                        {
                            CrawlAreaAt(pos, ref thinAreasMap);
                        }
                    }
                }

                // The map holds one entry per claimed cell, with all entries pointing at the same
                // area object, so Distinct reduces it to one instance per area.
                var thinAreas = thinAreasMap.Values.Distinct().ToList();
                // The order matters: self-containment is tested on the padded bounds, and merging
                // uses both those bounds and the SelfContained flag.
                GrowBoundsToGrid(thinAreas);
                MarkSelfContainedAreas(thinAreas);
                result.areas = MergeIntersectingAreas(thinAreas);
                FitSingleAreasToBoard(result);
                Debug.LogFormat("Resolved {0} trickling areas.", result.areas.Length);
                // The search order ResolveBaseDirection uses from each area's min corner: down
                // first, then left, right and up.
                var directions = new[] {Direction.Down, Direction.Left, Direction.Right, Direction.Up};
                foreach (var areaResult in result.areas)
                {
                    ResolveBaseDirection(areaResult, directions);
                }

                if (result.areas.Length > 0)
                {
                    return result;
                }
            }

            return TricklingAreas.MakeDefault(grid.size);
        }

        /// <summary>
        /// Walks rows from pos.y upward and columns from pos.x rightward. It creates the area at
        /// the first cell and then stretches bound.max over each unclaimed cell visited while the
        /// row is not judged empty. The initial Down/Up directions are placeholders that
        /// ResolveBaseDirection overwrites.
        /// </summary>
        private void CrawlAreaAt(IntVector2 pos, ref System.Collections.Generic.Dictionary<IntVector2, TricklingArea> areasMap)
        {
            var width = grid.fields.GetLength(0);
            var height = grid.fields.GetLength(1);
            TricklingArea area = null;
            for (var y = pos.y; y < height; y++)
            {
                for (var x = pos.x; x < width; x++)
                {
                    var startPos = new IntVector2(x, y);
                    var field = grid.fields[x, y];
                    // In the starting row bound.max.x equals the last cell added, so the first
                    // empty field ends that row and fixes the width. In later rows only an empty
                    // field at or past max.x breaks; for example, with max.x 5 an empty field at x
                    // 3 does not.
                    if (EntityEmptyFieldExtensions.IsEmpty(field) && area != null && x >= area.bound.max.x)
                    {
                        break;
                    }

                    if (area == null)
                    {
                        area = new TricklingArea()
                        {
                            bound = new IntBound()
                            {
                                min = new IntVector2(startPos.x, startPos.y),
                                max = new IntVector2(startPos.x, startPos.y)
                            },
                            direction = Direction.Down,
                            reverseDirection = Direction.Up
                        };
                        // The start cell is registered under the new area so OnCreateGridAreas
                        // will not crawl from it again.
                        areasMap.Add(startPos, area);
                    }
                    else if (!areasMap.ContainsKey(startPos) && !IsLineEmpty(area, y))
                    {
                        // Cells claimed by another area are not taken over. bound.max only grows,
                        // so the rectangle spans from the start cell to the farthest added cell on
                        // each axis.
                        var maxPos = area.bound.max;
                        area.bound.max = new IntVector2(
                            Mathf.Max(maxPos.x, startPos.x),
                            Mathf.Max(maxPos.y, startPos.y)
                        );
                        areasMap.Add(startPos, area);
                    }
                }

                // IsLineEmpty needs a height above zero, so the first row never ends the crawl;
                // after that, the first row found empty stops it.
                if (IsLineEmpty(area, y))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only when the area spans at least two rows and every field in row y from
        /// min.x up to but excluding max.x is empty. A null or one-row area gives false; if min.x
        /// equals max.x, the loop is skipped and the result is true.
        /// </summary>
        private bool IsLineEmpty(TricklingArea area, int y)
        {
            var ret = false;

            if (area != null && area.bound.max.y - area.bound.min.y > 0)
            {
                ret = true;
                for (var x = area.bound.min.x; x < area.bound.max.x; x++)
                {
                    ret &= grid.fields[x, y].IsEmpty();
                }
            }

            return ret;
        }

        /// <summary>
        /// Folds each area into a running list. Any merged area that intersects it, or that is not
        /// self-contained when it also is not, is merged into it and removed, and then the area is
        /// appended. Decrementing i after RemoveAt keeps the next element from being skipped.
        /// </summary>
        private TricklingArea[] MergeIntersectingAreas(System.Collections.Generic.List<TricklingArea> areas)
        {
            var mergedAreas = new System.Collections.Generic.List<TricklingArea>();
            foreach (var area in areas)
            {
                for (var i = 0; i < mergedAreas.Count; i++)
                {
                    var mergedArea = mergedAreas[i];
                    if (mergedArea.Intersects(area) || !mergedArea.SelfContained && !area.SelfContained)
                    {
                        area.Merge(mergedArea);
                        mergedAreas.RemoveAt(i);
                        i--;
                    }
                }

                mergedAreas.Add(area);
            }

            return mergedAreas.ToArray();
        }

        /// <summary>
        /// Only with two or more areas, pads every bound by one cell on each side, clamped to 0 and
        /// grid.size minus one. For example, on an 8x8 board a bound of 0..3 becomes 0..4.
        /// </summary>
        private void GrowBoundsToGrid(System.Collections.Generic.List<TricklingArea> tricklingAreas)
        {
            if (tricklingAreas != null && tricklingAreas.Count > 1)
            {
                foreach (var tricklingArea in tricklingAreas)
                {
                    tricklingArea.bound.min.x = Mathf.Max(tricklingArea.bound.min.x - 1, 0);
                    tricklingArea.bound.min.y = Mathf.Max(tricklingArea.bound.min.y - 1, 0);

                    tricklingArea.bound.max.x = Mathf.Min(tricklingArea.bound.max.x + 1, grid.size.x - 1);
                    tricklingArea.bound.max.y = Mathf.Min(tricklingArea.bound.max.y + 1, grid.size.y - 1);
                }
            }
        }

        /// <summary>
        /// An area is self-contained when all four sides, corners included, are on the board edge
        /// or consist only of empty or spawning fields.
        /// </summary>
        private void MarkSelfContainedAreas(System.Collections.Generic.List<TricklingArea> tricklingAreas)
        {
            foreach (var area in tricklingAreas)
            {
                if (IsVerticalEdgeOrEmpty(area.bound.min.x, area.bound.min.y, area.bound.max.y) &&
                    IsHorizontalEdgeOrEmpty(area.bound.min.y, area.bound.min.x, area.bound.max.x) &&
                    IsVerticalEdgeOrEmpty(area.bound.max.x, area.bound.min.y, area.bound.max.y) &&
                    IsHorizontalEdgeOrEmpty(area.bound.max.y, area.bound.min.x, area.bound.max.x))
                {
                    area.SelfContained = true;
                }
            }
        }

        /// <summary>
        /// A board edge column counts as closed without inspecting fields; otherwise every field
        /// from minY to maxY inclusive must be empty or spawning.
        /// </summary>
        private bool IsVerticalEdgeOrEmpty(int x, int minY, int maxY)
        {
            if (x == 0 || x == (grid.size.x - 1))
            {
                return true;
            }

            var ret = true;
            for (var y = minY; y <= maxY; y++)
            {
                Entity field = grid.fields[x, y];
                ret &= field.IsEmpty() || field.IsSpawning();
            }

            return ret;
        }
        
        /// <summary>
        /// Same rule as the vertical check, applied to a row between minX and maxX inclusive.
        /// </summary>
        private bool IsHorizontalEdgeOrEmpty(int y, int minX, int maxX)
        {
            if (y == 0 || y == (grid.size.y - 1))
            {
                return true;
            }

            var ret = true;
            for (var x = minX; x <= maxX; x++)
            {
                Entity field = grid.fields[x, y];
                ret &= field.IsEmpty() || field.IsSpawning();
            }

            return ret;
        }

        /// <summary>
        /// For example, a single area on a 9x9 board gets the bound 0,0 to 8,8 and is marked
        /// self-contained, whatever its crawled size was.
        /// </summary>
        private void FitSingleAreasToBoard(TricklingAreas area)
        {
            if (area.areas.Length == 1)
            {
                area.areas[0].bound.min = new IntVector2(0, 0);
                area.areas[0].bound.max = new IntVector2(grid.size.x - 1, grid.size.y - 1);
                area.areas[0].SelfContained = true;
            }
        }

        /// <summary>
        /// The direction first comes from a spawner search outward from the min corner. Failing
        /// that, it comes from the first spawning field inside the bound, and otherwise it defaults
        /// to Down with a warning. Reverse throws on None, so reaching that last line needs one of
        /// these results.
        /// </summary>
        private void ResolveBaseDirection(TricklingArea tricklingArea, Direction[] allDirections)
        {
            tricklingArea.direction =
                directionalTrickling.SearchSpawnersToward(grid.fields, tricklingArea.bound.min.x, tricklingArea.bound.min.y, allDirections);
            if (tricklingArea.direction == Direction.None)
            {
                var correspondingSpawnerField = grid.fields
                    .Find(tricklingArea.bound, field => field.IsSpawning())
                    .FirstOrDefault();

                if (correspondingSpawnerField != null)
                {
                    tricklingArea.direction = correspondingSpawnerField.spawning.direction;
                }
                else
                {
                    tricklingArea.direction = Direction.Down;
                    Debug.LogWarning("Could not resolve direction or find any spawners");
                }
            }

            tricklingArea.reverseDirection = DirectionalTrickling.Reverse(tricklingArea.direction);
        }
        
        /// <summary>
        /// The toggle writes straight into the loaded level's config, so the next OnCreateGridAreas
        /// call sees the new value.
        /// </summary>
        public void OnLevelEditorExtendAdditionalConfigView(LevelEditorAdditionalConfigView configView, VerticalLayoutGroup layout)
        {
            if (round.IsLevelConfigLoaded())
            {
                var multipleAreas = configView.CreateToggle(layout.gameObject, nameof(TricklingConfig.MultipleAreas));
                multipleAreas.isOn = round.currentLevel.tricklingConfig.MultipleAreas;
                multipleAreas.onValueChanged.AddListener(isOn => round.currentLevel.tricklingConfig.MultipleAreas = isOn);
            }
        }
    }
}
