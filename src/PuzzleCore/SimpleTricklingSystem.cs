/*
 * Moves items down into free cells, slides them diagonally into gaps that nothing can fill from
 * above, and spawns new items below spawner fields. OnTrickle runs these three passes over a
 * working items array that starts as grid.items and is swapped for grid.items.Copy() before its
 * first write. The first pass moves real entities. If a refill had to create entities, further
 * prediction passes simulate falls and queue spawns without moving anything, until nothing
 * changes. Colors may then be assigned over the predicted layout, and views are built for new
 * entities.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Coroutines;

namespace PuzzleCore
{
    public class SimpleTricklingSystem : Feature
    {
        /// <summary>
        /// Pairs an entity with the cell it was found in; a null entity means no diagonal
        /// candidate.
        /// </summary>
        private struct EntityAndPosition
        {
            public Entity entity;
            public IntVector2 position;
        }

        [Inject] protected Grid grid;
        [Inject] private Events events;
        [Inject] protected Pool pool;
        [Inject] protected ViewFactory viewFactory;
        [Inject] protected SmartAssignment smartAssignment;
        [Inject] private ArrivingSystem arrivingSystem;

        /// <summary>
        /// Working array for the current OnTrickle; afterwards it holds the predicted layout that
        /// smart assignment receives.
        /// </summary>
        public Entity[,] items;

        protected int possiblePositionOffset;
        /// <summary>
        /// True only during the first pass of OnTrickle, when entities really move and spawn queues
        /// are consumed; prediction passes run with it false.
        /// </summary>
        protected bool actuallyMoveEntity;
        /// <summary>
        /// Set when Refill creates a fresh pool entity. It keeps the pass loop running and enables
        /// color assignment.
        /// </summary>
        protected bool makePrediction;
        /// <summary>
        /// When set, moved entities jump straight to their final cell instead of animating.
        /// </summary>
        protected bool setToFinalPosition;

        /// <summary>
        /// Incremented on each real diagonal move; its parity picks the column order and which
        /// upper diagonal is tried first, so slides alternate sides.
        /// </summary>
        public int diagonalDirection;
        /// <summary>
        /// Starts each OnTrickle equal to diagonalDirection and is incremented on every diagonal
        /// move. Prediction passes therefore alternate without altering the real counter.
        /// </summary>
        private int predictionDiagonalDirection;
        public bool active = true;

        protected float tricklingSpeed = 0.12f;
        /// <summary>
        /// Entities created during this call; their views are built at the end of OnTrickle and the
        /// list is cleared.
        /// </summary>
        protected List<Entity> entitiesThatNeedViews = new List<Entity>();

        /// <summary>
        /// Scratch buffer reused by GetDiagonalAboveEntity for the two upper diagonal cells.
        /// </summary>
        private IntVector2[] possiblePosition = new IntVector2[2];
        protected bool colorAssignmentEnabled = true;

        public void OnEnableColorAssignment(bool enable)
        {
            this.colorAssignmentEnabled = enable;
        }

        /// <summary>
        /// Does nothing while active is false. preventMatches is passed to smart assignment, and
        /// forceAssignColors assigns colors even when no prediction ran.
        /// </summary>
        public virtual void OnTrickle(bool preventMatches = false, bool setToFinalPosition = false, bool forceAssignColors = false)
        {
            if (!active)
                return;

            items = grid.items;
            this.setToFinalPosition = setToFinalPosition;

            // Clears the trickled flag on every pooled entity; the real pass only animates
            // entities whose flag is clear.
            foreach (var entity in pool)
            {
                entity.trickled = false;
            }

            this.predictionDiagonalDirection = this.diagonalDirection;
            possiblePositionOffset = 0;
            actuallyMoveEntity = true;
            makePrediction = false;

            bool trickled;
            // If Refill only used queued entities, makePrediction stays false and the loop runs
            // once. Otherwise later iterations rearrange only the working array and queue
            // predicted spawns, stopping when a pass changes nothing.
            do
            {
                trickled = TrickleVertically();
                trickled |= TrickleDiagonally();
                trickled |= Refill();

                actuallyMoveEntity = false;
            } while (trickled && makePrediction);

            // Colors are assigned only if enabled and either a prediction ran or assignment was
            // forced.
            if (colorAssignmentEnabled && (makePrediction || forceAssignColors))
            {
                smartAssignment.Assign(items, preventMatches);
            }

            // Views are built only after color assignment has run.
            for (int i = 0; i < entitiesThatNeedViews.Count; i++)
            {
                viewFactory.Create(entitiesThatNeedViews[i]);
            }

            entitiesThatNeedViews.Clear();
        }


        /// <summary>
        /// Scans each column from y 0 upward, moving an eligible entity to y minus one when that
        /// cell is free in items and not blocking and the entity is not swapping. Since y
        /// increases, a moved entity is not revisited, so it drops at most one cell per pass.
        /// </summary>
        protected bool TrickleVertically()
        {
            var trickled = false;

            for (var x = 0; x < grid.size.x; x++)
            {
                for (var y = 0; y < grid.size.y; y++)
                {
                    var entity = items[x, y];
                    // Eligible means trickling and not about to be destroyed, and also idle or
                    // approaching its target; in a prediction pass running moves are ignored.
                    if (entity != null
                        && entity.trickling
                        && !entity.willBeDestroyed
                        && (!entity.move.active || entity.move.approaching || !actuallyMoveEntity))
                    {
                        var canTrickle = false;

                        if (y > 0
                            && items[x, y - 1] == null
                            && !entity.swap.active)
                        {
                            var nextInGrid = grid.GetField(x, y - 1);
                            if (!nextInGrid.IsBlocking())
                            {
                                canTrickle = true;
                            }
                        }

                        if (canTrickle)
                        {
                            // Swaps in grid.items.Copy() before the first write of the call; later
                            // writes go to that array.
                            if (items == grid.items)
                            {
                                items = grid.items.Copy();
                            }

                            items[x, y] = null;
                            items[x, y - 1] = entity;
                            trickled = true;
                        }

                        // With setToFinalPosition the position and move target are set at once and
                        // the view refreshed; otherwise the real pass animates one cell over 0.12.
                        if (setToFinalPosition && canTrickle)
                        {
                            entity.position = entity.move.target = new IntVector2(x, y - 1);
                            if (entity.view != null)
                                entity.view.UpdateView();
                        }
                        else if (actuallyMoveEntity && !entity.trickled)
                        {
                            if (!entity.move.active || entity.move.approaching)
                            {
                                if (canTrickle)
                                {
                                    entity.Move(new IntVector2(x, y - 1), 0.12f);
                                }
                                else if (entity.move.approaching)
                                {
                                    // An approaching entity that cannot fall further has landed:
                                    // it bounces, is registered as arriving, and its move is
                                    // ended.
                                    if (entity.view != null)
                                        entity.view.PlayAnimation(Animations.Bounce);
                                    arrivingSystem.arrivingEntities.Ensure(entity);
                                    entity.move.approaching = false;
                                    entity.move.active = false;
                                }
                            }
                        }
                    }
                    else if (entity != null
                             && !entity.trickling
                             && actuallyMoveEntity
                             && entity.move.approaching)
                    {
                        // A non-trickling entity that was approaching is marked as arrived without
                        // a bounce.
                        arrivingSystem.arrivingEntities.Ensure(entity);
                        entity.move.approaching = false;
                        entity.move.active = false;
                    }
                }
            }

            return trickled;
        }

        /// <summary>
        /// For each free, non-blocking cell that nothing can fill from above, moves an eligible
        /// entity from one of the two upper diagonal cells into it. Rows run from size.y minus 2
        /// down to 0, so the y plus one lookups stay on the board.
        /// </summary>
        private bool TrickleDiagonally()
        {
            var trickled = false;
            var grid = this.grid;
            var size = grid.size;
            foreach (var x in EnumerateColumnsInAlternatingOrder())
            {
                for (var y = size.y - 2; y >= 0; y--)
                {
                    var pos = new IntVector2(x, y);
                    var entity = items[x, y];
                    var gridEntity = grid.GetField(x, y);
                    // Skipping cells that can still be filled straight from above keeps vertical
                    // falls ahead of diagonal slides.
                    if (entity == null
                        && !gridEntity.IsBlocking()
                        && !CanSomethingTrickleDownFromAbove(pos))
                    {
                        EntityAndPosition diagonalAbove = GetDiagonalAboveEntity(pos);
                        if (diagonalAbove.entity != null)
                        {
                            if (items == grid.items)
                            {
                                items = grid.items.Copy();
                            }

                            items[x, y] = diagonalAbove.entity;
                            items[diagonalAbove.position.x, diagonalAbove.position.y] = null;
                            trickled = true;
                            // Each slide flips the parity, so the next lookup starts from the
                            // other side and the next pass reverses the column order.
                            if (actuallyMoveEntity)
                            {
                                diagonalDirection++;
                            }

                            predictionDiagonalDirection++;

                            if (setToFinalPosition)
                            {
                                diagonalAbove.entity.position = diagonalAbove.entity.move.target = new IntVector2(x, y);
                                if (diagonalAbove.entity.view != null)
                                    diagonalAbove.entity.view.UpdateView();
                            }
                            else if (actuallyMoveEntity && !diagonalAbove.entity.trickled)
                            {
                                if (!diagonalAbove.entity.move.active || diagonalAbove.entity.move.approaching)
                                {
                                    diagonalAbove.entity.Move(new IntVector2(x, y), 0.12f);
                                }
                            }
                        }
                    }
                }
            }

            return trickled;
        }

        /// <summary>
        /// An even counter yields columns 0 to size.x minus 1, and an odd one yields the reverse.
        /// For example, a counter of 3 on a 5-wide board gives 4, 3, 2, 1, 0.
        /// </summary>
        private IEnumerable<int> EnumerateColumnsInAlternatingOrder()
        {
            var direction = actuallyMoveEntity ? diagonalDirection : predictionDiagonalDirection;
            var ascending = direction % 2 == 0;
            if (ascending)
            {
                for (var x = 0; x < grid.size.x; x++)
                {
                    yield return x;
                }
            }
            else
            {
                for (var x = grid.size.x - 1; x >= 0; x--)
                {
                    yield return x;
                }
            }
        }

        /// <summary>
        /// Walks up from pos. The first entity found decides, true only if it trickles; its cell's
        /// field is not checked. A spawning field gives true and a blocking field false, and
        /// reaching the top through empty cells gives true.
        /// </summary>
        private bool CanSomethingTrickleDownFromAbove(IntVector2 pos)
        {
            for (var y = pos.y + 1; y < grid.size.y; y++)
            {
                var entity = items[pos.x, y];
                if (entity != null)
                {
                    return entity.trickling;
                }

                var field = grid.GetField(pos.x, y);
                if (field.IsSpawning())
                {
                    return true;
                }

                if (field.IsBlocking())
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Tries the upper-left and upper-right cells, left first on an even counter and right
        /// first on an odd one, skipping columns off the board. A non-sticky match is returned at
        /// once; a sticky match is only the fallback.
        /// </summary>
        private EntityAndPosition GetDiagonalAboveEntity(IntVector2 pos)
        {
            possiblePosition[0] = new IntVector2(pos.x - 1, pos.y + 1);
            possiblePosition[1] = new IntVector2(pos.x + 1, pos.y + 1);
            var diagonal = new EntityAndPosition();
            for (var i = 0; i < 2; i++)
            {
                var currentDirection = actuallyMoveEntity ? diagonalDirection : predictionDiagonalDirection;
                var posToCheck = possiblePosition[(i + currentDirection) % 2];

                if (posToCheck.x < 0 || posToCheck.x >= grid.size.x)
                {
                    continue;
                }

                var entity = items[posToCheck.x, posToCheck.y];

                if (entity != null
                    && entity.trickling
                    && !entity.willBeDestroyed
                    && !entity.swap.active
                    && (!entity.move.active || entity.move.approaching || !actuallyMoveEntity))
                {
                    if (!entity.sticky)
                        return new EntityAndPosition() {entity = entity, position = posToCheck};
                    else if (diagonal.entity == null)
                    {
                        diagonal.entity = entity;
                        diagonal.position = posToCheck;
                    }
                }
            }

            return diagonal;
        }


        /// <summary>
        /// Fills the cell below each spawner field when it is free in items and not blocking, after
        /// asking events.TryFillSpawnQueue and checking spawning.canSpawn.
        /// </summary>
        protected bool Refill()
        {
            var refilled = false;

            for (var x = 0; x < grid.size.x; x++)
            {
                for (var y = 0; y < grid.size.y; y++)
                {
                    var gridEntity = grid.GetField(x, y);
                    if (gridEntity.IsSpawning())
                    {
                        var canSpawn = false;

                        if (y > 0
                            && items[x, y - 1] == null
                            )
                        {
                            var belowInGrid = grid.GetField(x, y - 1);
                            if (!belowInGrid.IsBlocking())
                            {
                                events.TryFillSpawnQueue(gridEntity);
                                canSpawn = gridEntity.spawning.canSpawn;
                            }
                        }

                        if (canSpawn)
                        {
                            Entity newEntity;

                            // The real pass takes the first queued entity when there is one.
                            // Otherwise a fresh entity is created at the spawner's cell, tagged
                            // with the spawner id, marked for smart assignment, and prediction is
                            // switched on.
                            if (actuallyMoveEntity && gridEntity.spawning.queue.Count > 0 && !setToFinalPosition)
                            {
                                newEntity = gridEntity.spawning.queue.PopFirst();
                            }
                            else
                            {
                                newEntity = pool.CreateEntity(false);
                                newEntity.position = newEntity.move.target = new IntVector2(x, y);
                                newEntity.layer = Layer.Item;
                                newEntity.trickling = true;
                                newEntity.spawnedBy = gridEntity.spawning.id;
                                newEntity.needsSmartAssignment = true;
                                makePrediction = true;
                            }

                            // With setToFinalPosition the entity is added to the pool at its final
                            // cell. The real pass animates it in, and a prediction pass appends it
                            // to the spawner queue for a later real pass to pop.
                            if (setToFinalPosition)
                            {
                                pool.Add(newEntity);
                                newEntity.position = newEntity.move.target = new IntVector2(x, y - 1);
                                entitiesThatNeedViews.Add(newEntity);
                            }
                            else if (actuallyMoveEntity)
                            {
                                SpawnNewEntity(newEntity, x, y - 1);
                            }
                            else
                            {
                                gridEntity.spawning.queue.Add(newEntity);
                            }

                            if (items == grid.items)
                            {
                                items = grid.items.Copy();
                            }

                            // In every mode the spawned entity occupies the cell below in the
                            // working array, so later passes treat it as present.
                            items[x, y - 1] = newEntity;
                            refilled = true;
                        }
                    }
                }
            }

            return refilled;
        }

        /// <summary>
        /// Adds the entity to pool.entities, moves it into (x, y) over 0.12 and queues it for a
        /// view; derived classes may override this.
        /// </summary>
        protected virtual void SpawnNewEntity(Entity entity, int x, int y)
        {
            pool.entities.Add(entity);
            entity.Move(new IntVector2(x, y), 0.12f);
            entitiesThatNeedViews.Add(entity);
        }
    }
}
