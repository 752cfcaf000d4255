/*
 * Routes falling items along fixed paths that run from each spawner field to a paired receiver
 * field, and moves items along those paths when the board trickles. At level start, FindPaths
 * scans the grid, pairs spawners with receivers in scan order, and grows every path one cell at a
 * time in its current direction, turning into any free sideways cell. A shared barrier makes paths
 * that turned wait for one another before they continue. positionLookup is shared by all paths, so
 * a cell belongs to at most one path. OnTrickle then walks each path's consecutive point pairs,
 * repeating while something changed and a prediction is being made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {

    [RequiresFeatures(typeof(FluidSpawnerReceiver), typeof(TricklingSystem), typeof(DirectionalTrickling))]
    public class FluidTrickling : TricklingSystem, IDisposable {
        public const string FLUID = "fluid";

        [Inject] Grid grid;
        [Inject] Events events;
        [Inject] Pool pool;
        [Inject] Round round;

        /// <summary>
        /// Maps each claimed grid cell to the path that owns it. AddPosition refuses a cell already
        /// in here and CanMove treats such a cell as blocked, which keeps paths from overlapping or
        /// crossing.
        /// </summary>
        private Dictionary<IntVector2, FluidPath> positionLookup = new Dictionary<IntVector2, FluidPath>();

        private List<FluidPath> fluidPaths = new List<FluidPath>();
        public List<FluidPath> FluidPaths { get { return fluidPaths; } }
        /// <summary>
        /// Holds the same paths as fluidPaths, in the order built by Alternate; only
        /// TrickleDiagonal reads it.
        /// </summary>
        private List<FluidPath> fluidPathsAlternating = new List<FluidPath>();

        private List<Entity> spawners = new List<Entity>();
        private List<Entity> receivers = new List<Entity>();
        public readonly Color[] COLORS = new Color[] { Color.blue, Color.cyan, Color.green, Color.red, Color.yellow };

        /// <summary>
        /// Set as soon as FindPaths starts filling the lists, so the next OnLevelInitialized clears
        /// them with Dispose before searching again instead of appending a second set of paths.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Shared by all paths during pathfinding. The first path that turns creates it, it
        /// collects the ids of paths that turned and of paths that reached it, and it is dropped
        /// once every spawner's path is waiting.
        /// </summary>
        private FluidTricklingBarrier barrier;
        private bool isPaused;

        public void Dispose() {
            positionLookup.Clear();

            fluidPaths.Clear();
            fluidPathsAlternating.Clear();
            spawners.Clear();
            receivers.Clear();

            barrier = null;

            isDirty = false;
        }

        public override void OnLevelInitialized()
        {
            if (isDirty)
            {
                Dispose();
            }
            FindPaths();
        }

        public override void OnTrickle(bool preventMatches = false, bool setToFinalPosition = false, bool forceAssignColors = false)
        {
            // No paths exist when the spawner and receiver counts did not match, so trickling is
            // skipped in that case, as it is during a paused round.
            if (fluidPaths.Count <= 0 || round.isPaused)
            {
                return;
            }

            PrepareEntities();

            bool changed;

            do
            {
                // Using |= rather than || keeps every step running on each pass, even after an
                // earlier step has reported a change.
                changed = TrickleDownPath();
                changed |= TrickleDiagonal();
                changed |= Refill();

                actuallyMoveEntity = false; // so it's not actually moving in the grid, only through fitting positions
            } while (changed && makePrediction);

            // Runs once, after the loop has settled, and passes on the caller's flags.
            AssignAndCreateEntities(forceAssignColors, preventMatches);
        }

        public void UpdateAreaDirection(IntVector2 pos, Direction dir)
        {

        }

        /// <summary>
        /// Walks each path from its spawner end toward its receiver and calls TrickleEntityFromTo
        /// for every neighbouring pair of points. A path with a single point has no pairs and is
        /// skipped. Returns whether any pair reported a change.
        /// </summary>
        private bool TrickleDownPath()
        {
            bool changed = false;

            foreach (var fluidPath in fluidPaths)
            {
                for (int i = 0; i < fluidPath.points.Count - 1; i++)
                {
                    var from = fluidPath.points[i];
                    var to = fluidPath.points[i + 1];

                    changed |= TrickleEntityFromTo(from.x, from.y, to.x, to.y);
                }
            }

            return changed;
        }

        private bool TrickleDiagonal()
        {
            bool changed = false;


            foreach (var fluidPath in fluidPathsAlternating)
            {
                for (int i = 0; i < fluidPath.points.Count - 1; i++)
                {
                }
            }

            return changed;
        }

        /// <summary>
        /// Uses the same point pairs as TrickleDownPath but calls SpawnEntity for each, and runs
        /// after the trickle steps in every pass.
        /// </summary>
        private bool Refill()
        {
            bool changed = false;
            foreach (var fluidPath in fluidPaths)
            {
                for (int i = 0; i < fluidPath.points.Count - 1; i++)
                {
                    var from = fluidPath.points[i];
                    var to = fluidPath.points[i + 1];

                    changed |= SpawnEntity(from.x, from.y, to.x, to.y);
                }
            }

            return changed;
        }

        /// <summary>
        /// Builds the paths once per level. It ends early with a warning, leaving fluidPaths empty,
        /// when no spawner exists or the two counts differ.
        /// </summary>
        private void FindPaths()
        {
            isDirty = true;

            // find spawners and receivers
            var xLength = grid.fields.GetLength(0);
            var yLength = grid.fields.GetLength(1);

            // x is the outer loop, so spawners and receivers are listed column by column, and the
            // i-th spawner found is paired with the i-th receiver found.
            for (int x = 0; x < xLength; x++)
            {
                for (int y = 0; y < yLength; y++)
                {
                    var field = grid.GetField(x, y);

                    // A receiving field is never also counted as a spawner.
                    if (field.IsReceiving())
                    {
                        receivers.Add(field);
                        continue;
                    }

                    if (field.IsSpawning())
                    {
                        spawners.Add(field);
                    }
                }
            }

            if (spawners.Count != receivers.Count || spawners.Count == 0)
            {
                Debug.LogWarningFormat("Spawners count {0} and receivers {1} does not match!", spawners.Count, receivers.Count);
                return;
            }

            // set initial paths and barrier null
            for (int i = 0; i < spawners.Count && i < receivers.Count; i++)
            {
                // Each path takes its index as id, starts heading in the spawner's own direction,
                // and has the spawner cell as its first point.
                var newPath = new FluidPath() { id = i, spawner = spawners[i], receiver = receivers[i], points = new List<IntVector2>(), CurrentDirection = spawners[i].spawning.direction };
                AddPosition(newPath, newPath.spawner.gridPosition);
                fluidPaths.Add(newPath);
            }

            // while not every path reached receiver
            bool tricklePathsFinding = true;
            // Each pass advances every path not held at the barrier by one cell. The loop ends
            // after a pass in which some path could not move, or in which a path waiting at the
            // barrier stands on a receiver. The other paths in that same pass still take their
            // step.
            while (tricklePathsFinding)
            {
                foreach (var fluidPath in fluidPaths)
                {
                    // Paths already waiting at the barrier sit out until all of them have arrived.
                    if (!CheckBarrier(fluidPath))
                        continue;

                    TurnIfPossible(fluidPath);
                    bool keepMoving = MoveTowardsDirection(fluidPath);

                    if (!keepMoving || (grid.GetField(fluidPath.CurrentPosition).IsReceiving() && barrier != null && barrier.waitingIds.Contains(fluidPath.id)))
                        tricklePathsFinding = false;
                }
            }

            // Attaches a debug gizmo to each spawner view. The colours cycle, so the sixth path (i
            // = 5) reuses blue.
            for (int i = 0; i < fluidPaths.Count; i++)
            {
                var fluidPath = fluidPaths[i];
                if (fluidPath.spawner.HasView())
                    fluidPath.spawner.view.gameObject.AddComponent<FluidPathGizmo>().ShowPath(fluidPath, COLORS[i % COLORS.Length]);
            }
            Alternate(fluidPaths);
        }

        /// <summary>
        /// Claims pos for the path and makes it the path's current position. Returns false and
        /// changes nothing if any path already owns the cell. While the barrier is still flagged
        /// new, the added cell is passed to SetBarrierPosition, and a path that reaches the barrier
        /// is recorded as waiting.
        /// </summary>
        private bool AddPosition(FluidPath path, IntVector2 pos)
        {
            var couldAdd = true;
            if (!positionLookup.ContainsKey(pos))
            {
                path.points.Add(pos);
                positionLookup.Add(pos, path);
                path.CurrentPosition = pos;

                if (barrier != null)
                {
                    if (barrier.isNew)
                        barrier.SetBarrierPosition(pos);

                    if (barrier.DidReached(path, pos))
                        barrier.waitingIds.Add(path.id);
                }
            }
            else
            {
                couldAdd = false;
            }
            return couldAdd;
        }

        /// <summary>
        /// Releases the barrier once as many paths are waiting as there are spawners, then reports
        /// whether this path may move on. With no barrier, every path may move.
        /// </summary>
        private bool CheckBarrier(FluidPath path)
        {
            if (barrier != null)
            {
                if (barrier.waitingIds.Count == spawners.Count)
                {
                    barrier = null;
                }
            }

            return !(barrier != null && barrier.waitingIds.Contains(path.id));
        }

        /// <summary>
        /// Only paths that have not yet turned at the current barrier may turn. A vertical path
        /// checks left and then right, a horizontal one down and then up. The second check wins
        /// when both cells are free, so a path moving down with open cells on both sides turns
        /// right.
        /// </summary>
        private void TurnIfPossible(FluidPath path)
        {
            if (barrier == null || !barrier.turnedIds.Contains(path.id))
            {
                bool turned = false;
                if (path.CurrentDirection == Direction.Down || path.CurrentDirection == Direction.Up)
                {
                    IntVector2 tryPosLeft = path.CurrentPosition + IntVector2.left;
                    if (CanMove(tryPosLeft))
                    {
                        path.CurrentDirection = Direction.Left;
                        turned = true;
                    }

                    IntVector2 tryPosRight = path.CurrentPosition + IntVector2.right;
                    if (CanMove(tryPosRight))
                    {
                        path.CurrentDirection = Direction.Right;
                        turned = true;
                    }
                }
                else if (path.CurrentDirection == Direction.Right || path.CurrentDirection == Direction.Left)
                {
                    IntVector2 tryPosDown = path.CurrentPosition + IntVector2.down;
                    if (CanMove(tryPosDown))
                    {
                        path.CurrentDirection = Direction.Down;
                        turned = true;
                    }

                    IntVector2 tryPosUp = path.CurrentPosition + IntVector2.up;
                    if (CanMove(tryPosUp))
                    {
                        path.CurrentDirection = Direction.Up;
                        turned = true;
                    }
                }

                if (turned)
                {
                    // The first path to turn creates the barrier and records along which axis it
                    // now runs.
                    if (barrier == null)
                    {
                        barrier = new FluidTricklingBarrier()
                        {
                            isNew = true,
                            waitX = path.CurrentDirection == Direction.Left || path.CurrentDirection == Direction.Right,
                            waitY = path.CurrentDirection == Direction.Up || path.CurrentDirection == Direction.Down
                        };
                    }
                    barrier.turnedIds.Add(path.id);
                }
            }
        }

        /// <summary>
        /// A cell is usable when it is inside the grid, its field is not empty, and no path owns it
        /// yet.
        /// </summary>
        private bool CanMove(IntVector2 pos)
        {
            return grid.items.InBounds(pos) && !grid.GetFieldIfValid(pos).IsEmpty() && !positionLookup.ContainsKey(pos);
        }

        /// <summary>
        /// Steps one cell in the current direction; for example, Left from (3,5) tries (2,5).
        /// Returns false when that cell is blocked or taken, which also ends the search loop in
        /// FindPaths.
        /// </summary>
        private bool MoveTowardsDirection(FluidPath path)
        {
            Direction dir = path.CurrentDirection;
            IntVector2 pos = path.CurrentPosition + new IntVector2(
                   dir == Direction.Right ? 1 : dir == Direction.Left ? -1 : 0,
                   dir == Direction.Up ? 1 : dir == Direction.Down ? -1 : 0);

            bool couldUpdatePath = CanMove(pos) && AddPosition(path, pos);
            return couldUpdatePath;
        }

        /// <summary>
        /// Keeps even-indexed paths in place and fills each odd index i from index Count - i. With
        /// four paths the order is 0, 3, 2, 1.
        /// </summary>
        private void Alternate(List<FluidPath> paths)
        {
            fluidPathsAlternating.Clear();
            for (int i = 0; i < paths.Count; i++)
            {
                if (i % 2 == 0)
                {
                    fluidPathsAlternating.Add(paths[i]);
                }
                else
                {
                    var otherIndex = paths.Count - i;
                    fluidPathsAlternating.Add(paths[otherIndex]);
                }
            }
        }
    }
}
