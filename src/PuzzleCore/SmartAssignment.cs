/*
 * Picks definitions and colors for items flagged needsSmartAssignment. Assign first counts the
 * items each spawning set and each global constraint already holds, then asks FindMoves for
 * existing and potential moves. If no set has an existing move, it drops potential moves near
 * spawners and may request a reshuffle. Next, CreateMoves colors pattern positions until each set
 * reaches its minMoves. Finally, the remaining flagged positions are filled by a recursive
 * backtracking search with weighted random picks, first refusing picks that make a match and then
 * without that rule. The per-set counts, touchedPositions and the move log are shared across these
 * steps and updated as picks are made.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityUtilities;

namespace PuzzleCore
{
    public class SmartAssignment : Controller
    {
        [Inject]
        private FindMatches findMatches;

        [Inject]
        private Grid grid;

        [Inject]
        private ViewFactory viewFactory;

        [Inject]
        private Round round;

        [Inject]
        private Events events;

        [Inject]
        private FindMoves findMoves;

        [Inject]
        private ReshuffleSystem reshuffleSystem;

        /// <summary>
        /// When set, matches are prevented on every Assign call, whatever the argument says.
        /// </summary>
        public bool alwaysPreventMatches;

        [Inject]
        private Pool pool;

        /// <summary>
        /// Flagged positions in column-major order; the backtracking search fills them in this
        /// order, one recursion level per entry.
        /// </summary>
        private List<IntVector2> openPositions = new List<IntVector2>();
        /// <summary>
        /// Item counts per spawning set, aligned by index with the level's spawningSets and rebuilt
        /// by CountItems.
        /// </summary>
        private List<SpawningSetState> spawningSetStates = new List<SpawningSetState>();
        private SpawningSetState globalSpawningSetState = new SpawningSetState();
        private List<FindMoves.SpawningSetMoves> moves;
        private bool preventMatches;
        /// <summary>
        /// Marks positions already used by a created move, so two created moves never share a cell.
        /// </summary>
        private Matrix<bool> touchedPositions;
        private StringBuilder createdMovesLog = new StringBuilder();
        private List<SpawningSet.Entry> createMoveSpawningSetEntries = new List<SpawningSet.Entry>();

        public void Assign(Matrix<Entity> items, bool preventMatches = false)
        {
            this.createdMovesLog.Length = 0;
            this.preventMatches = preventMatches || this.alwaysPreventMatches;

            // Reallocated only when the board size changes; otherwise cleared.
            if (touchedPositions.size != items.size)
            {
                touchedPositions = new Matrix<bool>(items.size.x, items.size.y);
            }
            else
            {
                touchedPositions.Clear();
            }

            // Counts must be built before moves are created, because entry weights read them.
            CountItems(round.currentLevel.spawningSets, round.currentLevel.globalSpawningConstraints, items);

            moves = this.findMoves.Find(items, round.currentLevel.spawningSets);

            this.createdMovesLog.AppendLine("Currently existing moves: " + moves.SumBy(x => x.existingMoves.Count));

            // Only when no spawning set has any existing move are potential moves near spawners
            // pruned and the reshuffle check made.
            if (moves.All(x => x.existingMoves.Count == 0))
            {
                RemovePotentialMovesCloseToSpawner(moves, items.size);

                if (!DoWeHaveEnoughMoves(moves))
                {
                    this.reshuffleSystem.RequestReshuffle();
                    this.createdMovesLog.AppendLine("Requested reshuffle");
                }
            }

            CreateMoves(items, moves);

            Engine.Log("SmartAssignment", "CreateMoves", createdMovesLog.ToString());

            this.openPositions.Clear();

            // x is the outer loop, so the order is (0,0), (0,1), ... then (1,0), and so on.
            for (int x = 0; x < items.size.x; x++)
            {
                for (int y = 0; y < items.size.y; y++)
                {
                    var e = items[x, y];

                    if (e != null && e.needsSmartAssignment)
                    {
                        openPositions.Add(new IntVector2(x, y));
                    }
                }
            }

            if (openPositions.Count > 0)
            {
                // If the search that refuses matches fails, a second search ignores that rule; a
                // failed search puts every entity it touched back to its saved state.
                var success = BacktrackingSearch(0, items, true);

                if (!success)
                {
                    BacktrackingSearch(0, items, false);
                }
            }
        }

        /// <summary>
        /// Fails as soon as any set with minMoves &gt; 0 has neither existing nor potential moves;
        /// sets are matched to moves by index.
        /// </summary>
        private bool DoWeHaveEnoughMoves(List<FindMoves.SpawningSetMoves> allSpawningSetMoves)
        {
            for (var index = 0; index < allSpawningSetMoves.Count; index++)
            {
                var set = round.currentLevel.spawningSets[index];
                var moves = allSpawningSetMoves[index];

                if (set.minMoves > 0 && moves.existingMoves.Count + moves.potentialMoves.Count == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A move's reference row is its pattern's middle row, position.y + size.y / 2. Columns are
        /// searched outward from the swipe target, each from the swipe target's row upward; a
        /// spawner field at most minMoveCreationDistance rows above the reference row removes the
        /// move. For example, with position.y 3 and pattern height 3 the reference row is 4; with a
        /// distance of 2, a spawner at row 6 removes the move and one at row 7 doesn't.
        /// </summary>
        private void RemovePotentialMovesCloseToSpawner(List<FindMoves.SpawningSetMoves> allSpawningSetMoves, IntVector2 gridSize)
        {
            for (var index = 0; index < allSpawningSetMoves.Count; index++)
            {
                var set = round.currentLevel.spawningSets[index];
                var moves = allSpawningSetMoves[index];

                // Walking the list backwards keeps unvisited indices valid after RemoveAt.
                for (int moveIndex = moves.potentialMoves.Count - 1; moveIndex >= 0; moveIndex--)
                {
                    var move = moves.potentialMoves[moveIndex];
                    var pattern = findMoves.GetPattern(move.patternIndex);
                    var leastCenteredPosition = move.position.y + (pattern.size.y / 2);
                    var swipeTarget = move.position + pattern.swipeTarget;

                    foreach (var x in AlternateLeftAndRight(swipeTarget.x, gridSize.x))
                    {
                        var removed = false;

                        for (int y = swipeTarget.y; y < gridSize.y; y++)
                        {
                            if (grid.fields[x, y] != null &&
                                grid.fields[x, y].spawning != null &&
                                y - leastCenteredPosition <= set.minMoveCreationDistance)
                            {
                                moves.potentialMoves.RemoveAt(moveIndex);
                                removed = true;
                                break;
                            }
                        }

                        if (removed)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the blocking-aware version used when levels are set up, this starts with x itself
        /// and ignores blockers: x = 2, xMax = 5 gives 2, 3, 1, 4, 0.
        /// </summary>
        private static IEnumerable<int> AlternateLeftAndRight(int x, int xMax)
        {
            yield return x;

            for (int deltaX = 1; deltaX < xMax; deltaX++)
            {
                if (x + deltaX < xMax)
                {
                    yield return x + deltaX;
                }

                if (x - deltaX >= 0)
                {
                    yield return x - deltaX;
                }
            }
        }

        private void CreateMoves(Entity[,] items, List<FindMoves.SpawningSetMoves> allSpawningSetMoves)
        {
            for (var spawningSetIndex = 0; spawningSetIndex < allSpawningSetMoves.Count; spawningSetIndex++)
            {
                var spawningSetMoves = allSpawningSetMoves[spawningSetIndex];
                var min = round.currentLevel.spawningSets[spawningSetIndex].minMoves;

                // Adds moves until existing plus created moves reach minMoves; once potential
                // moves run out, the remaining iterations do nothing.
                for (int moveCount = spawningSetMoves.existingMoves.Count; moveCount < min; moveCount++)
                {
                    while (spawningSetMoves.potentialMoves.Count > 0)
                    {
                        var randomIndex = UnityEngine.Random.Range(0, spawningSetMoves.potentialMoves.Count);
                        var potentialMove = spawningSetMoves.potentialMoves[randomIndex];
                        var pattern = findMoves.GetPattern(potentialMove.patternIndex);

                        // A created move stays in the list, but its cells are now touched, so if
                        // it is drawn again it fails here and is removed.
                        var allPositionsAreFree = pattern.positions.All(offset => !this.touchedPositions[potentialMove.position + offset]);

                        if (allPositionsAreFree)
                        {
                            var moveCreated = CreateMove(items, pattern, potentialMove, spawningSetIndex);

                            if (moveCreated)
                            {
                                break;
                            }
                        }

                        spawningSetMoves.potentialMoves.RemoveAt(randomIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the move's cells were actually assigned.
        /// </summary>
        private bool CreateMove(Matrix<Entity> items, FindMoves.Pattern pattern, FindMoves.Move potentialMove, int spawningSetIndex)
        {
            var set = round.currentLevel.spawningSets[spawningSetIndex];
            var spawningSetState = spawningSetStates[spawningSetIndex];

            string configuration;
            EntityColor color;
            SpawningSet.Entry pickedEntry = default(SpawningSet.Entry);

            var hasRandomGem = false;

            // A colorless move gets a weighted pick among "o" entries, sized by the pattern's cell
            // count. If every entry is weighted out, it falls back to any entry of the set.
            if (potentialMove.color == EntityColor.None)
            {
                hasRandomGem = true;

                this.createMoveSpawningSetEntries.Clear();
                FillWithWeightedEntries(createMoveSpawningSetEntries, pattern.positions.Length, spawningSetState, set, "o");

                pickedEntry = createMoveSpawningSetEntries.Count > 0 ? PickSpawningSetEntry(createMoveSpawningSetEntries) : set.entries.Random();

                configuration = pickedEntry.configuration;
                // Configurations used for moves must parse as integer color indices, e.g. "3"
                // gives color 3.
                color = (EntityColor)int.Parse(configuration);
            }
            else
            {
                color = potentialMove.color;
                configuration = ((int)potentialMove.color).ToString();
            }

            createdMovesLog.AppendFormat("Created move - potential move: {0}, spawning set:{1}, pattern: ", potentialMove, spawningSetIndex);

            var preventedTripleMatch = true;

            // Pattern cells are colored only for the match test and reset to EntityColor.Random
            // afterwards; the real assignment happens below.
            if (this.preventMatches)
            {
                foreach (var offset in pattern.positions)
                {
                    if (items[potentialMove.position + offset].needsSmartAssignment)
                    {
                        items[potentialMove.position + offset].color = color;
                    }
                }

                foreach (var offset in pattern.positions)
                {
                    var match = findMatches.FindMatchAtPosition(potentialMove.position + offset, items, true, true);
                    if (match != null)
                    {
                        preventedTripleMatch = false;
                        break;
                    }
                }

                foreach (var offset in pattern.positions)
                {
                    if (items[potentialMove.position + offset].needsSmartAssignment)
                    {
                        items[potentialMove.position + offset].color = EntityColor.Random;
                    }
                }
            }

            if (preventedTripleMatch)
            {
                if (hasRandomGem)
                {
                    // Counts are updated only for picked entries; a move that already carries its
                    // own color has no entry to count.
                    this.UpdateSpawningStates(pattern.positions.Length, spawningSetState, pickedEntry);
                }

                foreach (var offset in pattern.positions)
                {
                    var pos = potentialMove.position + offset;
                    var entity = items[pos];

                    AssignEntity(entity, "o", configuration);
                    this.touchedPositions[pos] = true;
                    createdMovesLog.AppendFormat("{0}, ", pos);
                }

                this.createdMovesLog.AppendLine();
            }

            return preventedTripleMatch;
        }

        /// <summary>
        /// For each set, counts flagged and unflagged items spawned by it, keyed by definition plus
        /// configuration, e.g. "o" and "3" give "o3". When two entries share a key, the later index
        /// wins. Global constraints count matching items regardless of their set. The result holds
        /// references to the live state objects, not copies.
        /// </summary>
        public EntityCountPerSpawningSetResult CountItems(List<SpawningSet> spawningSets, List<SpawningConstraints> globalSpawningSet, Matrix<Entity> items)
        {
            spawningSetStates.EnsureAmount(spawningSets.Count);
            
            for (int i = 0; i < spawningSets.Count; i++)
            {
                var state = spawningSetStates[i];
                state.Clear();
                
                var set = spawningSets[i];

                for (int j = 0; j < set.entries.Count; j++)
                {
                    state.countPerSpawningSetEntry.Add(0);
                }

                for (int j = 0; j < set.entries.Count; j++)
                {
                    var entry = set.entries[j];
                    state.entryIndexForDefinitionConfiguration[entry.definition + entry.configuration] = j;
                }

                foreach (var e in items)
                {
                    int entryIndex;

                    if (e != null && e.spawnedBy == i && state.entryIndexForDefinitionConfiguration.TryGetValue(e.definition + e.configuration, out entryIndex))
                    {
                        state.countPerSpawningSetEntry[entryIndex]++;
                    }
                }
            }

            if (globalSpawningSet != null)
            {
                globalSpawningSetState.Clear();

                for (int i = 0; i < globalSpawningSet.Count; i++)
                {
                    globalSpawningSetState.countPerSpawningSetEntry.Add(0);
                }

                for (int i = 0; i < globalSpawningSet.Count; i++)
                {
                    var entry = globalSpawningSet[i];
                    globalSpawningSetState.entryIndexForDefinitionConfiguration[entry.definition + entry.configuration] = i;
                }

                foreach (var e in items)
                {
                    int entryIndex;

                    if (e != null && globalSpawningSetState.entryIndexForDefinitionConfiguration.TryGetValue(e.definition + e.configuration, out entryIndex))
                    {
                        globalSpawningSetState.countPerSpawningSetEntry[entryIndex]++;
                    }
                }
            }

            return new EntityCountPerSpawningSetResult
            {
                spawningSetStates = spawningSetStates,
                globalSpawningSetState = globalSpawningSetState
            };
        }

        /// <summary>
        /// Adds itemCount to the entry's count and to its global constraint count, if one exists;
        /// backtracking passes -1 to undo a pick.
        /// </summary>
        private void UpdateSpawningStates(int itemCount, SpawningSetState state, SpawningSet.Entry pickedEntry)
        {
            state.countPerSpawningSetEntry[pickedEntry.index] += itemCount;

            var i = round.currentLevel.GetGlobalSpawningContraintsIndex(pickedEntry.definition, pickedEntry.configuration);

            if (i != -1)
            {
                globalSpawningSetState.countPerSpawningSetEntry[i] += itemCount;
            }
        }

        /// <summary>
        /// Entries are filtered by definition. An entry whose count plus the new items would exceed
        /// max gets weight 0, with -1 meaning no max; one below min gets int.MaxValue so that it is
        /// picked first. Global limits are applied afterwards and override the per-set outcome, but
        /// they compare the current count with max without adding the new items. Zero-weight
        /// entries are left out.
        /// </summary>
        private void FillWithWeightedEntries(List<SpawningSet.Entry> entries, int assignedGemCount, SpawningSetState state, SpawningSet set, string definition)
        {
            for (int spawningSetEntryIndex = set.entries.Count - 1; spawningSetEntryIndex >= 0; spawningSetEntryIndex--)
            {
                var entry = set.entries[spawningSetEntryIndex];

                if (definition != null && entry.definition != definition)
                {
                    continue;
                }

                var itemCount = state.countPerSpawningSetEntry[spawningSetEntryIndex];

                if (itemCount + assignedGemCount > entry.max && entry.max > -1)
                {
                    entry.weight = 0;
                }
                else if (itemCount < entry.min)
                {
                    entry.weight = int.MaxValue;
                }

                var i = round.currentLevel.GetGlobalSpawningContraintsIndex(entry.definition, entry.configuration);

                if (i != -1)
                {
                    var globalEntry = round.currentLevel.globalSpawningConstraints[i];
                    var globalItemCount = globalSpawningSetState.countPerSpawningSetEntry[i];

                    if (globalItemCount >= globalEntry.max && globalEntry.max > -1)
                    {
                        entry.weight = 0;
                    }
                    else if (globalItemCount < globalEntry.min)
                    {
                        entry.weight = int.MaxValue;
                    }
                }

                if (entry.weight == 0)
                {
                    continue;
                }

                entries.Add(entry);
            }
        }

        /// <summary>
        /// Fills openPositions[index] and recurses; reaching the end of the list means success.
        /// Each candidate is assigned and tested, and counted only if it passes. If deeper levels
        /// fail, its count is undone and it is dropped from the candidate list.
        /// </summary>
        private bool BacktrackingSearch(int index, Matrix<Entity> items, bool enforceRules = true)
        {
            if (index >= this.openPositions.Count)
            {
                return true;
            }

            var openPosition = openPositions[index];
            var e = items[openPosition.x, openPosition.y];
            var set = round.currentLevel.spawningSets[e.spawnedBy];

            var entries = ListPool<SpawningSet.Entry>.Create();
            // The entity's lookupDefinitionForSmartAssignment, when set, decides which definition
            // the candidates are filtered by.
            FillWithWeightedEntries(entries, 1, this.spawningSetStates[e.spawnedBy], set, e.lookupDefinitionForSmartAssignment ?? e.definition);

            var defintion = e.definition;
            var configuration = e.configuration;

            while (entries.Count > 0)
            {
                var pickedEntry = PickSpawningSetEntry(entries);

                AssignEntity(e, pickedEntry.definition, pickedEntry.configuration);

                // Without rule enforcement every pick fits, so the search only fails when a
                // position has no candidates left.
                var fitsRules = !enforceRules;

                if (enforceRules)
                {
                    // With preventMatches off no match test is made, so every pick fits.
                    var tripleMatch = preventMatches ? this.findMatches.FindMatchAtPosition(openPosition, items, true, true) : null;

                    if (tripleMatch == null)
                    {
                        fitsRules = true;
                    }
                }

                if (fitsRules)
                {
                    UpdateSpawningStates(1, this.spawningSetStates[e.spawnedBy], pickedEntry);

                    if (BacktrackingSearch(index + 1, items, enforceRules))
                    {
                        return true;
                    }

                    UpdateSpawningStates(-1, this.spawningSetStates[e.spawnedBy], pickedEntry);
                }

                entries.Remove(pickedEntry);
            }

            ListPool<SpawningSet.Entry>.Release(entries);

            // reset to original settings:
            e.type = null;
            // Clearing type sends the next AssignEntity call back through the definition and
            // InitItem path.
            e.color = EntityColor.Random;
            e.definition = defintion;
            e.configuration = configuration;

            return false;
        }

        /// <summary>
        /// An entity without a type gets the definition and is initialized through InitItem; one
        /// that has a type keeps its definition, and the configuration is parsed into its sprite
        /// index and color, e.g. "2" gives sprite 2 and color 2.
        /// </summary>
        private void AssignEntity(Entity e, string definition, string configuration)
        {
            e.configuration = configuration;
            e.needsSmartAssignment = false;

            if (e.type == null)
            {
                e.definition = definition;
                events.InitItem(e);
            }
            else
            {
                e.spriteIndex = int.Parse(configuration);
                e.color = (EntityColor)e.spriteIndex;
            }
        }

        /// <summary>
        /// Any entry with weight int.MaxValue wins outright; otherwise a weighted draw is made. For
        /// example, weights 2, 3, 5 give a total of 10; a draw of 4 passes the running sums 2 and
        /// 5, so the second entry is picked. An empty list or an all-zero total throws.
        /// </summary>
        private SpawningSet.Entry PickSpawningSetEntry(List<SpawningSet.Entry> entries)
        {
            foreach (var entry in entries)
            {
                if (entry.weight == int.MaxValue)
                {
                    return entry;
                }
            }

            var totalWeights = entries.SumBy(a => a.weight);

            if (totalWeights > 0)
            {
                var rand = UnityEngine.Random.Range(0, totalWeights);
                var weightSum = 0;

                foreach (var entry in entries)
                {
                    weightSum += entry.weight;

                    if (rand < weightSum)
                    {
                        return entry;
                    }
                }
            }

            throw new System.Exception("No entry found in spawning set.");
        }

        /// <summary>
        /// Counts are aligned by index with the set's entries; the dictionary maps definition plus
        /// configuration to that index.
        /// </summary>
        public class SpawningSetState
        {
            public List<int> countPerSpawningSetEntry = new List<int>();
            public Dictionary<string, int> entryIndexForDefinitionConfiguration = new Dictionary<string, int>();

            public void Clear()
            {
                this.countPerSpawningSetEntry.Clear();
                this.entryIndexForDefinitionConfiguration.Clear();
            }
        }

        public struct EntityCountPerSpawningSetResult
        {
            public List<SpawningSetState> spawningSetStates;
            public SpawningSetState globalSpawningSetState;
        }
    }
}
