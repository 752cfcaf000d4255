/*
 * Moves item entities through the grid on each trickle, in three ways. They move straight along
 * each area's direction, diagonally into holes nothing can reach straight, and out of spawning
 * fields into the next cell. Work happens on items, which starts as grid.items and is replaced by
 * grid.items.Copy() before the first write. The first pass of OnTrickle moves entities for real;
 * if a new entity had to be created, further passes run with actuallyMoveEntity false to predict
 * the following board, queueing predicted spawns on their fields until nothing moves. Smart color
 * assignment then runs on the resulting board, and views are built for the spawned entities.
 */
using Alsanor.Coroutines;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
    public class TricklingSystem : Feature, IDisposable {
        [Inject]
        Grid grid;
        [Inject]
        Events events;
        [Inject]
        Pool pool;
        [Inject]
        Round round;
        [Inject]
        ViewFactory viewFactory;
        [Inject]
        SmartAssignment smartAssignment;
        [Inject]
        ArrivingSystem arrivingSystem;

        /// <summary>
        /// Entities spawned in this trickle; AssignAndCreateEntities builds their views and then
        /// clears the list.
        /// </summary>
        List<Entity> entitiesThatNeedViews = new List<Entity> ();
        /// <summary>
        /// Working board for the current trickle; PrepareEntities points it back at grid.items.
        /// </summary>
        Entity[,] items;
        TricklingAreas tricklingAreas;
        /// <summary>
        /// True only during the first pass of a trickle; later passes only update items and the
        /// spawn queues.
        /// </summary>
        protected bool actuallyMoveEntity;
        /// <summary>
        /// Set when SpawnEntity has to create a new entity; it keeps the prediction loop running
        /// and enables color assignment.
        /// </summary>
        protected bool makePrediction;
        /// <summary>
        /// Area being iterated, set by IterateAllAreas so the diagonal helpers use that area's
        /// counters.
        /// </summary>
        TricklingArea currentArea;

        readonly Func<int, int, Direction, bool> moveEntityFunc;
        readonly Func<int, int, Direction, bool> spawnEntityFunc;
        readonly Func<int, int, Direction, bool> moveDiagonalFunc;
        readonly Func<int, int, OptionalResult<bool>> canSomethingTrickleDownFromAboveFunc;

        /// <summary>
        /// When set, entities are placed at their destination at once instead of being animated
        /// with Move.
        /// </summary>
        bool setToFinalPosition;

        bool colorAssignmentEnabled = true;

        public Entity[,] Items {
            get {
                return items;
            }
        }

        /// <summary>
        /// The method delegates are built once here and reused for every iteration.
        /// </summary>
        public TricklingSystem ()
        {
            moveEntityFunc = MoveEntity;
            spawnEntityFunc = SpawnEntity;
            moveDiagonalFunc = MoveDiagonal;
            canSomethingTrickleDownFromAboveFunc = CanSomethingTrickleDownFromAbove;
        }

        void IDisposable.Dispose ()
        {
            items = null;
            tricklingAreas = null;
            entitiesThatNeedViews.Clear ();
        }

        public virtual void OnLevelInitialized ()
        {
            items = null;
            entitiesThatNeedViews.Clear ();
            // Areas come from the event handlers; if none are supplied, a single default area
            // covering the grid is used.
            tricklingAreas = events.CreateGridAreas ();
            if (tricklingAreas == null) {
                tricklingAreas = TricklingAreas.MakeDefault (grid.size);
            }
        }

        public void OnEnableColorAssignment (bool enable)
        {
            colorAssignmentEnabled = enable;
        }

        /// <summary>
        /// Every area whose bound contains pos takes the new direction and its reverse.
        /// </summary>
        public void OnConfirmDirection (IntVector2 pos, Direction dir)
        {

            foreach (var area in tricklingAreas.areas) {
                if (area.bound.Contains (pos)) {
                    //only support a single direction conifg right now
                    area.direction = dir;
                    area.reverseDirection = DirectionalTrickling.Reverse (dir);
                }
            }
        }

        /// <summary>
        /// Clears both diagonal counters of every area, restarting the diagonal alternation.
        /// </summary>
        public void ResetAreas ()
        {   
            if (tricklingAreas != null) {
                foreach (var area in tricklingAreas.areas) {
                    area.ResetArea ();
                }
            }
        }

        public virtual void OnTrickle (bool preventMatches = false, bool setToFinalPosition = false, bool forceAssignColors = false)
        {
            // While paused, nothing trickles, spawns or gets colors.
            if (round.isPaused) {
                return;
            }

            this.setToFinalPosition = setToFinalPosition;

            PrepareEntities ();

            // Prediction counters restart from the real ones, so predicted diagonal choices begin
            // where real ones stand.
            foreach (var area in tricklingAreas.areas) {
                area.ResetDiagonalPredictions ();
            }

            bool somethingMoved;
            // Each pass runs straight moves, then diagonal fills, then spawns. After the first
            // pass actuallyMoveEntity is false, and the loop continues only while something moved
            // and makePrediction is set, so a trickle that creates no new entity runs a single
            // pass.
            do {
                somethingMoved = TrickleOrthogonally ();
                somethingMoved |= TrickleDiagonally ();
                somethingMoved |= Refill ();
                actuallyMoveEntity = false;
            } while(somethingMoved && makePrediction);

            AssignAndCreateEntities (forceAssignColors, preventMatches);
        }

        protected void PrepareEntities ()
        {
            // Starts from the live board; the first write replaces items with a copy.
            items = grid.items;

            foreach (var entity in pool) {
                // Clears the trickled mark on every pool entity.
                entity.trickled = false;
            }

            actuallyMoveEntity = true;
            makePrediction = false;
        }

        protected void AssignAndCreateEntities (bool forceAssignColors, bool preventMatches)
        {
            if (colorAssignmentEnabled) {
                // Colors are assigned only when new entities were created or the caller forces it,
                // and never while assignment is disabled.
                if (makePrediction || forceAssignColors) {
                    smartAssignment.Assign (items, preventMatches);
                }
            }

            for (int i = 0; i < entitiesThatNeedViews.Count; i++) {
                viewFactory.Create (entitiesThatNeedViews [i]);
            }
            entitiesThatNeedViews.Clear ();
        }

        bool IterateAllAreas (Func<int, int, Direction, bool> func, bool useSecondaryDirection = false, bool reverse = false, bool skipFirstLine = false)
        {
            var somethingMoved = false;

            if (tricklingAreas != null) {
                foreach (var area in tricklingAreas.areas) {
                    currentArea = area;
                    // Results are OR-ed, so one moving cell in any area reports true.
                    somethingMoved |= items.Iterate (area, useSecondaryDirection, reverse, skipFirstLine, func);
                }
            }
            return somethingMoved;
        }

        bool TrickleOrthogonally ()
        {
            return IterateAllAreas (moveEntityFunc);
        }

        bool MoveEntity (int x, int y, Direction dir)
        {
            var nextX = x + dir.DirToX ();
            var nextY = y + dir.DirToY ();
            return TrickleEntityFromTo (x, y, nextX, nextY);
        }

        /*
     * Returns true something changed, e.g. something trickeled
     */
        protected bool TrickleEntityFromTo (int x, int y, int nextX, int nextY)
        {
            var item = items [x, y];
            var somethingChanged = false;
            if (item != null) {
                if (item.trickling && item.willBeDestroyed != true) {
                    // An item already moving is handled again only once it is approaching its
                    // target, or in a prediction pass.
                    if (!item.move.active || item.move.approaching || !actuallyMoveEntity) {
                        var allowedToMove = false;
                        // The target must be in bounds, empty on the working board and not on a
                        // blocking field, and the item must not be swapping.
                        if (items.InBounds (nextX, nextY) && items [nextX, nextY] == null && !item.swap.active) { //dont trickle while swapping
                            var field = grid.GetField (nextX, nextY);
                            if (!field.IsBlocking ()) {
                                allowedToMove = true;
                            }
                        }
                        if (allowedToMove) {
                            // Writes go to the array returned by grid.items.Copy(); the reference
                            // check limits the Copy to while items is still grid.items.
                            if (items == grid.items) {
                                items = grid.items.Copy ();
                            }
                            items [x, y] = null;
                            items [nextX, nextY] = item;
                            somethingChanged = true;
                        }

                        // In final-position mode the item is snapped to the new cell and its view
                        // refreshed, with no animation.
                        if (setToFinalPosition && allowedToMove) {
                            // Final position is the next cell in the area direction.
                            item.position = item.move.target = new IntVector2 (nextX, nextY);
                            if (item.view != null) {
                                item.view.UpdateView ();
                            }

                        } else if (actuallyMoveEntity && !item.trickled) {
                            // Real pass only, for entities not yet marked trickled: continue the
                            // fall with Move. If the entity was approaching and is now blocked,
                            // bounce it, hand it to arrivingSystem and end its move.
                            if (!item.move.active || item.move.approaching) {
                                if (allowedToMove) {
                                    item.Move (new IntVector2 (nextX, nextY));
                                } else if (item.move.approaching) {
                                    if (item.view != null) {
                                        item.view.PlayAnimation (Animations.Bounce);
                                    }
                                    arrivingSystem.arrivingEntities.Ensure (item);
                                    item.move.approaching = false;
                                    item.move.active = false;
                                }
                            }
                        }
                    }
                } else if (!item.trickling && actuallyMoveEntity) { // iemt is in move but shizzle no longer trickling, e.g. by rerouting
                    if (item.move.approaching) {
                        arrivingSystem.arrivingEntities.Ensure (item);
                        item.move.approaching = false;
                        item.move.active = false;
                    }
                }
            }
            return somethingChanged;

        }

        bool TrickleDiagonally ()
        {
            // Secondary directions are evaluated from the counters of the current pass before any
            // diagonal move.
            EvaluateSecondaryDirection ();

            return IterateAllAreas (moveDiagonalFunc, true, true, true);
        }

        bool MoveDiagonal (int x, int y, Direction dir)
        {
            var somethingWasMoved = false;
            var pos = new IntVector2 (x, y);
            var item = items [x, y];
            var field = grid.GetField (x, y);
            // A diagonal fill happens only into an empty, non-blocking cell that nothing can reach
            // by trickling straight along dir, so straight falls take priority.
            if (item == null && !field.IsBlocking () && !CanTrickleFromDirection (pos, dir)) { // something can tricle from direction, should not tricle peniacally
                var result = GetDiagonalAboveEntity (pos, dir);
                if (result.entity != null) {
                    if (items == grid.items) {
                        items = grid.items.Copy ();
                    }

                    items [x, y] = result.entity;
                    items [result.position.x, result.position.y] = null;

                    somethingWasMoved = true;
                    // Advancing the area's counter makes the next diagonal fill in this area start
                    // from the other side.
                    currentArea.SetDiagonalDirection (actuallyMoveEntity);
                    if (setToFinalPosition) {
                        result.entity.position = result.entity.move.target = new IntVector2 (x, y);
                        if (result.entity.view != null) {
                            result.entity.view.UpdateView ();
                        }
                    } else if (actuallyMoveEntity && !result.entity.trickled) {
                        if (!result.entity.move.active || result.entity.move.approaching) {
                            result.entity.Move (new IntVector2 (x, y));
                        }
                    }
                }
            }
            return somethingWasMoved;
        }

        void EvaluateSecondaryDirection ()
        {
            foreach (var area in tricklingAreas.areas) {
                area.EvaluateSecondaryDirection (actuallyMoveEntity);
            }
        }

        OptionalResult<bool> CanSomethingTrickleDownFromAbove (int x, int y)
        {
            var item = items [x, y];
            if (item != null) {
                // An occupied cell answers with its item's trickling flag, a spawning field with
                // true and a blocking field with false; an empty plain field gives no result.
                return item.trickling;
            } else {
                var above = grid.GetField (x, y);
                if (above.IsSpawning ()) {
                    return true;
                } else if (above.IsBlocking ()) {
                    return false;
                }
            }
            return OptionalResult.None;
        }

        bool CanTrickleFromDirection (IntVector2 pos, Direction dir)
        {
            // Searches from pos along dir, asking CanSomethingTrickleDownFromAbove about each
            // cell.
            return grid.fields.SearchTowards (pos.x, pos.y, dir, canSomethingTrickleDownFromAboveFunc, true);
        }

        struct EntityAndPosition {

            public Entity entity;
            public IntVector2 position;
        }

        EntityAndPosition GetDiagonalAboveEntity (IntVector2 pos, Direction dir)
        {
            var possiblePos = currentArea.GetDiagonalPositions (pos, dir);

            var stickyFallback = new EntityAndPosition ();

            for (int i = 0; i < 2; i++) {
                // The counter's parity rotates the start: with a counter of 1, index 1 is tried
                // first, then index 0.
                var possiblePositon = possiblePos [(i + currentArea.GetDiagonalDirection (actuallyMoveEntity)) % 2];
                if (items.InBounds (possiblePositon)) {
                    var entity = items [possiblePositon.x, possiblePositon.y];
                    if (entity != null && entity.trickling && !entity.willBeDestroyed && !entity.swap.active) { //dont trickle while swapping
                        if (!entity.move.active || entity.move.approaching || !actuallyMoveEntity) {
                            // A non-sticky candidate wins at once; the first sticky one is kept
                            // only as a fallback.
                            if (entity.sticky == false) {
                                return new EntityAndPosition () { entity = entity, position = possiblePositon };
                            } else if (stickyFallback.entity == null) {
                                stickyFallback.entity = entity;
                                stickyFallback.position = possiblePositon;
                            }
                        }
                    }
                }
            }
            // Entity is null when neither diagonal cell holds a movable trickling entity; the
            // caller checks for that.
            return stickyFallback;

        }

        bool Refill ()
        {
            return IterateAllAreas (spawnEntityFunc);
        }

        bool SpawnEntity (int x, int y, Direction dir)
        {
            var nextX = x + dir.DirToX ();
            var nextY = y + dir.DirToY ();
            return SpawnEntity (x, y, nextX, nextY);
        }

        protected bool SpawnEntity (int x, int y, int nextX, int nextY)
        {

            var somethingWasSpawned = false;
            var field = grid.GetField (x, y);
            if (field.IsSpawning ()) {
                var allowedToSpawn = false;
                // A spawner fills the next cell along dir only when that cell is in bounds, empty
                // and not blocking; TryFillSpawnQueue runs before canSpawn is read.
                if (items.InBounds (nextX, nextY) && items [nextX, nextY] == null) {
                    var fieldNext = grid.GetField (nextX, nextY);
                    if (!fieldNext.IsBlocking ()) {
                        events.TryFillSpawnQueue (field);
                        allowedToSpawn = field.spawning.canSpawn;
                    }
                }
                if (allowedToSpawn) {
                    Entity entity;
                    // A real, animated pass reuses an entity queued during an earlier prediction
                    // pass; otherwise a new entity is created at the spawner and flagged for smart
                    // assignment.
                    if (actuallyMoveEntity && field.spawning.queue.Count > 0 && !setToFinalPosition) {
                         // use entity stored in queue
                        entity = field.spawning.queue.PopFirst ();
                    } else { // "create" and move a new entity into the scene
                        entity = pool.CreateEntity ();
                        entity.position = entity.move.target = new IntVector2 (x, y);
                        entity.layer = Layer.Item;
                        entity.trickling = true;
                        entity.spawnedBy = field.spawning.id;
                        entity.needsSmartAssignment = true;
                        makePrediction = true;
                    }

                    // Final-position mode adds the entity to the pool and places it directly. A
                    // real pass adds it to pool.entities and animates it, and a prediction pass
                    // queues it on the spawner for a later real pass.
                    if (setToFinalPosition) {
                        pool.Add (entity);
                        entity.position = entity.move.target = new IntVector2 (nextX, nextY);
                        entitiesThatNeedViews.Add (entity);
                    } else if (actuallyMoveEntity) {
                        pool.entities.Add (entity);
                        entity.Move (new IntVector2 (nextX, nextY));
                        entitiesThatNeedViews.Add (entity);
                    } else {
                        field.spawning.queue.Add (entity);
                    }

                    // Same copy-on-write step as in TrickleEntityFromTo.
                    if (items == grid.items) {
                        items = grid.items.Copy ();
                    }
                    items [nextX, nextY] = entity;
                    somethingWasSpawned = true;
                }
            }

            return somethingWasSpawned;
        }
    }
}
