/*
 * Lets board items fall into empty cells below them and fills cells under spawning fields with new
 * entities. All changes go into items, a copy of the grid's item array made on the first change,
 * so the grid's own array is not written here. OnTrickle first runs a real pass that starts move
 * animations and pops queued spawns. Then, only while new entities had to be created, it repeats
 * TrickleVertically and Refill as prediction passes until the copy is settled. Colors are assigned
 * on that predicted board, and views are built for entities collected in entitiesThatNeedViews.
 * OnLevelInitialized must run first to set up the trickling areas.
 */
using System;
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Trickling
{
    public class TopTricklingSystem : Feature, IDisposable
    {
        [Inject]
        private Grid grid;

        [Inject]
        private Events events;

        [Inject]
        private Pool pool;

        [Inject]
        private Round round;

        [Inject]
        private ViewFactory viewFactory;

        [Inject]
        private WeightedColorAssignment colorAssignment;

        [Inject]
        private ArrivingSystem arrivingSystem;

        /// <summary>
        /// Working board: the same reference as grid.items until a pass changes a cell, then a
        /// private copy. Items exposes it, so after OnTrickle it holds the predicted settled board.
        /// </summary>
        private Entity[,] items;
        private TricklingAreas tricklingAreas;

        /// <summary>
        /// True only during the first pass of an OnTrickle call; later passes only rearrange items.
        /// </summary>
        protected bool actuallyMoveEntity;
        public bool Active = true;
        private List<Entity> entitiesThatNeedViews = new List<Entity>();
        /// <summary>
        /// Set by Refill whenever it has to create a fresh entity; it keeps OnTrickle's loop
        /// running for another prediction pass.
        /// </summary>
        protected bool makePrediction;
        /// <summary>
        /// When true, entities are placed at their final cells at once instead of being animated.
        /// </summary>
        private bool setToFinalPosition;
        /// <summary>
        /// Row from which SpawnNewEntity starts every spawned entity's move, whatever the grid's
        /// height.
        /// </summary>
        private const int SpawningHeight = 11;
        private const float SpawningDelay = 0.04f;
        private const float DropDuration = 0.1f;

        private const float SpawnDuration = 0.0333f;
        protected int possiblePositionOffset;

        public Entity[,] Items => items;

        private bool colorAssignmentEnabled = true;


        /// <summary>
        /// Drops the board and area references and the pending view list; OnLevelInitialized
        /// rebuilds this state.
        /// </summary>
        void IDisposable.Dispose()
        {
            items = null;
            tricklingAreas = null;
            entitiesThatNeedViews.Clear();
        }

        public void OnEnableColorAssignment(bool enable)
        {
            colorAssignmentEnabled = enable;
        }

        /// <summary>
        /// Trickling areas come from the CreateGridAreas event; when that returns null, a default
        /// layout for the grid size is used.
        /// </summary>
        public virtual void OnLevelInitialized()
        {
            items = null;
            entitiesThatNeedViews.Clear();

            tricklingAreas = events.CreateGridAreas();
            if (tricklingAreas == null)
            {
                tricklingAreas = TricklingAreas.MakeDefault(grid.size);
            }
        }

        public void OnConfirmDirection(IntVector2 pos, Direction dir)
        {
            // Every area whose bound contains pos gets the new direction and its reverse.
            foreach (var area in tricklingAreas.areas)
            {
                //Direction of diamonds should be changed before level trickling starts
                if (area.bound.Contains(pos))
                {
                    area.direction = dir;
                    area.reverseDirection = DirectionalTrickling.Reverse(dir);
                }
            }
        }

        public void ResetAreas()
        {
            // Areas exist only after OnLevelInitialized, hence the null check.
            if (tricklingAreas != null)
            {
                foreach (var area in tricklingAreas.areas)
                {
                    area.ResetArea();
                }
            }
        }

        public virtual void OnTrickle(bool preventMatches=false, bool setToFinalPosition=false, bool forceAssignColors=false)
        {
            // When Active is false nothing happens, including view creation.
            if (!Active)
            {
                return;
            }

            items = grid.items;
            this.setToFinalPosition = setToFinalPosition;

            // Clears trickled on every pooled entity; the real pass animates only entities whose
            // flag is false.
            for (var i = 0; i < pool.Count; i++)
            {
                pool[i].trickled = false;
            }
            var hasMoved = false;
            possiblePositionOffset = 0;
            actuallyMoveEntity = true;
            makePrediction = false;

            /*
             * 1. this loop drops down existing entities and spawns new ones
             * 2. once done with both, it spawns a new entity on the highest y position so that it can drop down right away
             * 3. this new entity can cause side effects. this means it might need its neighbours to drop down
             * 4. for this, we zero out entities actually moving and do the drop and spawning again
             * 5. this way we can predict how the board will look like once it's fully trickled
             */
            do
            {
                // Example: if the real pass only pops queued spawns, makePrediction stays false
                // and the loop ends after one pass. If Refill had to create an entity, passes
                // repeat with actuallyMoveEntity false until neither step changes a cell.
                hasMoved = TrickleVertically();
                hasMoved |= Refill();
                actuallyMoveEntity = false;
            } while (hasMoved && makePrediction);

            if (colorAssignmentEnabled)
            {
                // Colors are assigned only when a new entity entered the prediction or the caller
                // forces it, and never while color assignment is disabled.
                if (makePrediction ||
                    forceAssignColors)
                {
                    colorAssignment.Assign(items);
                }
            }
            // Ensure view on all new created entities
            for (var i = 0; i < entitiesThatNeedViews.Count; i++)
            {
                // Covers entities spawned or placed during this call; the list is cleared
                // afterwards so the next call starts empty.
                viewFactory.Create(entitiesThatNeedViews[i]);
            }

            entitiesThatNeedViews.Clear();
            
        }

        /// <summary>
        ///     Entities fall down when a column has empty cells below
        /// </summary>
        /// <returns></returns>
        protected bool TrickleVertically()
        {
            var hasMoved = false;
            var hasArrived = false;

            for (var x = 0; x < grid.size.x; x++)
            {
                // skipped counts empty cells from the bottom up to this row, so y - skipped is the
                // lowest free cell below the entity. Example: with cells 0 and 2 empty and an
                // entity at 3, skipped is 2 and the target is 1, which is free once the entity
                // from 1 has dropped to 0.
                var skipped = 0;
                for (var y = 0; y < grid.size.y; y++)
                {
                    var entity = items[x, y];

                    if (entity == null)
                    {
                        skipped++;
                    }

                    //entity is gotta be in trickling mode or move state
                    if (entity == null ||
                        !entity.trickling &&
                        actuallyMoveEntity)
                    {
                        if (entity != null &&
                            !entity.trickling &&
                            actuallyMoveEntity &&
                            entity.move.approaching)
                        {
                            arrivingSystem.arrivingEntities.Ensure(entity);

                            entity.move.approaching = false;
                            entity.move.active = false;
                            entity.justSpawned = false;
                        }

                        continue;
                    }

                    // An entity already in a plain move is left alone during the real pass.
                    if (entity.move.active &&
                        !entity.move.approaching &&
                        actuallyMoveEntity)
                    {
                        continue;
                    }

                    var canStepDown = false;


                    // Only the field directly below (y - 1) is checked for blocking, and an entity
                    // in a swap never steps down.
                    if (y - skipped >= 0 &&
                        items[x, y - skipped] == null &&
                        !entity.swap.active)
                    {
                        var below = grid.GetField(x, y - 1);
                        if (below.IsBlocking() == false)
                        {
                            canStepDown = true;
                        }
                    }

                    if (canStepDown)
                    {
                        // Copy on first write, so grid.items stays untouched.
                        if (items == grid.items)
                        {
                            items = grid.items.Copy();
                        }

                        items[x, y] = null;
                        items[x, y - skipped] = entity;
                        hasMoved = true;
                    }

                    // Final-position mode places the entity and refreshes its view without
                    // animating.
                    if (setToFinalPosition && canStepDown)
                    {
                        entity.position = (entity.move.target = new IntVector2(x, y - skipped));
                        if (entity.view != null)
                        {
                            entity.view.UpdateView();
                        }
                    }
                    else if (actuallyMoveEntity &&
                             entity.trickled == false)

                    {
                        if (!entity.move.active ||
                            entity.move.approaching)
                        {
                            if (canStepDown)
                            {
                                hasArrived = true;
                                // An entity that just spawned continues with the shorter 0.0667
                                // step instead of DropDuration, and loses the flag afterwards.
                                entity.Move(new IntVector2(x, y - skipped), entity.justSpawned ? 0.0667f : DropDuration);
                                entity.justSpawned = false;
                            }
                            else
                            {
                                // An approaching entity that cannot fall further has landed: it
                                // bounces once, is registered with the arriving system and has its
                                // move flags cleared.
                                if (entity.move.approaching)
                                {
                                    if (entity.view != null)
                                    {
                                        entity.view.PlayAnimation(Animations.Bounce); //play once
                                    }

                                    arrivingSystem.arrivingEntities.Ensure(entity);
                                    
                                    entity.move.approaching = false;
                                    entity.move.active = false;
                                    entity.justSpawned = false;
                                }
                            }
                        }
                    }
                }
            }
            // EntityArrived fires once per call, with null, when at least one entity started a
            // drop.
            if (hasArrived)
            {
                events.EntityArrived(null);
            }

            return hasMoved;
        }


        /// <summary>
        ///     Empty cells get filled randomly
        /// </summary>
        /// <returns></returns>
        private bool Refill()
        {
            var hasMoved = false;

            for (var x = 0; x < grid.size.x; x++)
            {
                var skipped = 0;
                for (var y = 0; y < grid.size.y; y++)
                {
                    var entity = items[x, y];
                    if (entity == null)
                    {
                        skipped++;
                    }

                    var field = grid.GetField(x, y);
                    if (!field.IsSpawning())
                    {
                        continue;
                    }

                    var canSpawnBelow = false;

                    // A spawning field emits only when the cell below is empty and that cell's
                    // field does not block. TryFillSpawnQueue runs first and canSpawn decides.
                    if (y > 0 &&
                        items[x, y - 1] == null)
                    {
                        var below = grid.GetField(x, y - 1);
                        if (below.IsBlocking() == false)
                        {
                            events.TryFillSpawnQueue(field);
                            canSpawnBelow = field.spawning.canSpawn;
                        }
                    }

                    if (canSpawnBelow && y - 1 >= 0)
                    {
                        Entity spawn;
                        // The real pass uses a queued entity when one exists. Otherwise a new
                        // entity is created at the spawning cell, which also forces another
                        // prediction pass.
                        if (actuallyMoveEntity && field.spawning.queue.Count > 0 && setToFinalPosition == false)
                        {
                            spawn = field.spawning.queue.PopFirst();
                        }
                        else
                        {
                            spawn = pool.CreateEntity(false);
                            spawn.position = spawn.move.target = new IntVector2(x, y);
                            spawn.move.active = false;
                            spawn.layer = Layer.Item;
                            spawn.trickling = true;
                            spawn.spawnedBy = field.spawning.id;
                            spawn.needsSmartAssignment = true;

                            //even if it's just one entity spawned, the level is just not settled at this point yet, so do one more iteration
                            makePrediction = true;
                        }

                        // There are three outcomes. Final mode adds the entity to the pool at its
                        // cell and queues its view. The real pass animates it in. A prediction
                        // pass parks it in the field's queue, so a later real pass pops that same
                        // entity object.
                        if (setToFinalPosition)
                        {
                            pool.Add(spawn);
                            spawn.position = spawn.move.target = new IntVector2(x, y - 1);
                            entitiesThatNeedViews.Add(spawn);
                        }
                        else if (actuallyMoveEntity)
                        {
                            spawn.justSpawned = true;
                            SpawnNewEntity(spawn, x, y - 1);
                        }
                        else
                        {
                            field.spawning.queue.Add(spawn);
                        }


                        if (items == grid.items)
                        {
                            items = grid.items.Copy();
                        }

                        items[x, y - 1] = spawn;

                        hasMoved = true;
                    }
                }
            }

            return hasMoved;
        }

        /// <summary>
        /// Adds the entity to the pool and moves it from row SpawningHeight of its column to the
        /// target, passing SpawnDuration and SpawningDelay; its view is built at the end of
        /// OnTrickle.
        /// </summary>
        protected void SpawnNewEntity(Entity entity, int x, int y)
        {
            pool.entities.Add(entity);
            var offScreenY = SpawningHeight;
            entity.Move(new IntVector2(x, offScreenY),
                new IntVector2(x, y),
                SpawnDuration, true, SpawningDelay);
            entitiesThatNeedViews.Add(entity);
        }
    }
}
