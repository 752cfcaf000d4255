/*
 * Implements two shooter kinds and their target fields. A plain shooter ("l") loses hitpoints when
 * hit in place; at zero it flies in a straight line to the next target field ("M") in configured
 * order, hitting or pushing what lies under its path, then recharges. Directional shooters ("R",
 * "U", "L", "u") count down the same way and, at zero, fly off in their direction, hitting each
 * cell on the way, and are then destroyed. OnLevelInitialized must run before any hit, because it
 * builds the target list that OnHit and ActivateShooter use. The editor part adds a brush for
 * every hitpoint sprite and a "Shooter" objective.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {

    public class Shooter : Feature {

        [Inject] private Pool pool;
        [Inject] private Grid grid;
        [Inject] private HitEntity hitEntity;
        [Inject] private Events events;
        /// <summary>
        /// speed is the time per tile of distance for a plain shooter's flight; directionalSpeed is
        /// the time per tile for directional shooters.
        /// </summary>
        private const float speed = 0.1f;
        private const float directionalSpeed = 0.15f;

        /// <summary>
        /// These fields are per feature rather than per entity, so they hold the value set by
        /// the most recently initialized shooter.
        /// </summary>
        private int originalHitpoints;
        /// <summary>
        /// Grid positions of all shooter targets, ordered by configured number. It is filled in
        /// OnLevelInitialized and indexed by each shooter's currentPoint.
        /// </summary>
        private List<IntVector2> targetPositionList;
        [Inject]
        private LevelEditorViewConfig levelEditorViewConfig;

        public void OnInitItem(Entity e) {
            if(e.definition == "l") {
                e.type = "Shooter";
                e.blocking = true;
                e.destructable = false;
                e.hittableByNeighbors = true;
                e.destroyOnZeroHitpoints = false;
                // Hitpoints come from the configuration, read with ParseConfiguration(1).
                e.hitpoints = e.ParseConfiguration(1);
                this.originalHitpoints = e.hitpoints;
            }
            else if (e.definition == "R" || e.definition == "U" || e.definition == "L" || e.definition == "u") {
                // Directions map by index into grid.allDirections: R 0, U 1, L 2, u 3. Only
                // directional shooters set objectiveType "Shooter", which matches the editor
                // objective below.
                if (e.definition == "R") {
                    e.type = "DirectionShooterRight";
                    e.shooter.direction = grid.allDirections[0];
                }
                else if (e.definition == "U") {
                    e.type = "DirectionShooterUp";
                    e.shooter.direction = grid.allDirections[1];
                }
                else if (e.definition == "L") {
                    e.type = "DirectionShooterLeft";
                    e.shooter.direction = grid.allDirections[2];
                }
                else if (e.definition == "u") {
                    e.type = "DirectionShooterDown";
                    e.shooter.direction = grid.allDirections[3];
                }
                e.objectiveType = "Shooter";
                e.blocking = true;
                e.destructable = false;
                e.hittableByNeighbors = true;
                e.hitpoints = e.ParseConfiguration(1);
                // spriteIndex tracks hitpoints so the view shows the remaining count.
                e.spriteIndex = e.hitpoints;
                this.originalHitpoints = e.hitpoints;
                e.destroyOnZeroHitpoints = false;
            }
        }

        /// <summary>
        /// Field cells "M" are shooter targets. The parsed configuration serves both as their
        /// sprite and as their place in the flight order.
        /// </summary>
        public void OnInitField(Entity e) {
            if(e.definition == "M") {
                e.type = "ShooterTarget";
                e.hitable = false;
                e.blockWater = true;
                e.spriteIndex = e.ParseConfiguration();
            }
        }

        /// <summary>
        /// Targets are sorted by configuration, so targets configured 2, 1, 3 are stored as 1, 2, 3
        /// at indices 0, 1, 2. A plain shooter standing on a target starts with currentPoint at
        /// that target's index, so its first flight goes to the next one.
        /// </summary>
        public void OnLevelInitialized() {
            targetPositionList = new List<IntVector2>();
            var entityList = new List<Entity>();
            foreach (Entity item in pool) {
                if (item.type == "ShooterTarget") {
                    entityList.Add(item);
                }
            }

            if (entityList.Count>0) {
                entityList.Sort((e,i)=>e.ParseConfiguration().CompareTo(i.ParseConfiguration()));

                int count = 0;
                foreach (Entity item in entityList) {
                    targetPositionList.Add(item.gridPosition);
                    Entity shooter = grid.GetItem(item.gridPosition);
                    if (shooter != null && shooter.type == "Shooter") {
                        shooter.shooter.currentPoint = count;
                    }
                    count++;
                }
            }

        }

        public void OnHit(Entity subject, Match match) {
            if (subject.type == "Shooter" && subject.canInteract) {

                // Damage is skipped while the shooter is moving or when the level has no targets.
                if (!subject.move.active && targetPositionList.Count != 0) {
                    subject.hitpoints--;
                    subject.spriteIndex = subject.hitpoints;
                    // The sprite is chosen from the HitpointsView sprites by the new hitpoint
                    // count, so that array needs an entry for each value from 0 up to the
                    // configured count.
                    subject.view.GetComponent<SpriteRenderer>().sprite = subject.view.GetComponent<HitpointsView>().sprites[subject.hitpoints];
                }
                // On reaching zero the shooter fires and is recharged to its own configured
                // starting hitpoints.
                if (subject.hitpoints == 0) {
                    ActivateShooter(subject, match);
                    // The recharge reads the configuration again, so each shooter returns to its
                    // own starting value.
                    subject.hitpoints = subject.ParseConfiguration(1);
                    subject.spriteIndex = subject.hitpoints;
                    subject.view.GetComponent<SpriteRenderer>().sprite = subject.view.GetComponent<HitpointsView>().sprites[subject.hitpoints];
                }
            }else if (subject.type == "DirectionShooterLeft" || subject.type=="DirectionShooterUp" || subject.type=="DirectionShooterRight" || subject.type == "DirectionShooterDown") {
                // Directional shooters lose one hitpoint per hit with no movement check, and fire
                // once they reach zero.
                if (subject.canInteract) {
                    subject.hitpoints--;
                    subject.spriteIndex = subject.hitpoints;
                    subject.view.GetComponent<SpriteRenderer>().sprite = subject.view.GetComponent<HitpointsView>().sprites[subject.hitpoints];

                    if (subject.hitpoints == 0) {
                        ActivateDirectionShooter(subject, match);
                    }

                }
            }
        }

        void ActivateShooter(Entity subject, Match match) {

            // Advances cyclically: with 3 targets and currentPoint 2, the next index is 0.
            subject.shooter.currentPoint = (subject.shooter.currentPoint + 1) % targetPositionList.Count;
            IntVector2 targetPos = targetPositionList[subject.shooter.currentPoint];
            Entity highest = grid.GetFlying(targetPos);
            // The flight happens only when no flying entity occupies the target and the shooter is
            // not already on it. Otherwise the shot is spent without moving.
            if (highest== null && subject.gridPosition != targetPos) {
                subject.hitable = false;
                IntVector2 dir = targetPos - subject.gridPosition;
                Vector2 newDirection = new Vector2(dir.x,dir.y);
                // Flight time is distance times speed: from (0,0) to (3,4) the distance is 5, so
                // the time is 0.5. During the flight the shooter sits on the Flying layer and
                // cannot be hit.
                float time = (subject.gridPosition - targetPos).magnitude * speed;
                subject.Move(subject.gridPosition, targetPos, time);
                grid.SetEntityLayer(subject, Layer.Flying);
                int tilesToTravel = (int)(subject.gridPosition - targetPos).magnitude;

                // One delayed callback is scheduled per whole tile of distance, at equal time
                // steps. In the 5-tile example, callback i fires at i*0.1 and checks the cell
                // nearest to i/5 of the way; i=1 gives (0.6,0.8), which rounds to (1,1).
                for (int i = 1; i <= tilesToTravel; i++) {
                    var count = i;
                    var startDelay = i*(time/tilesToTravel);
                    var gridPos = (subject.position + (float)i/tilesToTravel * newDirection).Round();
                   
                    // count and gridPos are copied into per-iteration locals so each closure keeps
                    // its own values.
                    subject.After(startDelay, (e) => {
                        Entity entity = grid.GetHighestEntityIfValid(gridPos);
                        if (entity != null) {
                            // A destructible, hittable top entity takes damage equal to its own
                            // hitpoints; anything else that is not on the Field layer is pushed.
                            if (entity.canBeHit && entity.destructable) {
                                hitEntity.HitPosition(entity, entity.hitpoints, match );
                            }
                            else if (entity.layer != Layer.Field) {
                                    events.PushItem(entity, match);
                            }
                        }
                        // The last callback ends the flight. An item under a cover at the target
                        // is hit once or pushed, and the shooter returns to the Item layer and
                        // becomes hittable again.
                        if (count == tilesToTravel) {
                            if (entity.layer == Layer.Cover) {
                                Entity item = grid.GetItem(gridPos);

                                if (item != null) {
                                    if (item.canBeHit && item.destructable) {
                                        hitEntity.Hit(item, 1, match);
                                    }
                                    else {
                                        events.PushItem(entity, match);
                                    }
                                }
                            }
                            grid.SetEntityLayer(subject, Layer.Item);
                            subject.hitable = true;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Flies the shooter off the board in its direction, over a distance of ten board lengths.
        /// With direction (1,0) on a 9-wide board, pushDir is (9,0), endPos is 90 tiles away and
        /// tilesToTravel is 90. Move then runs to endPos+pushDir over 90*0.15 = 13.5.
        /// </summary>
        void ActivateDirectionShooter(Entity subject, Match match) {
           subject.hitable = false;
           IntVector2 startPos = subject.gridPosition;
           IntVector2 direction = subject.shooter.direction;
           IntVector2 pushDir = new IntVector2(direction.x * grid.size.x, direction.y * grid.size.y);
           IntVector2 endPos = startPos + pushDir * 10;
           

            int tilesToTravel = (endPos - startPos).x == 0 ? Mathf.Abs(((endPos - startPos).y)) : Mathf.Abs(((endPos - startPos).x));

            subject.Move(subject.gridPosition, endPos+pushDir, tilesToTravel*directionalSpeed);

            // A callback is scheduled every directionalSpeed. For each i below tilesToTravel, the
            // cell i steps from the start is hit for 1 if its top entity is another destructible,
            // hittable entity that is not an empty field. At i equal to tilesToTravel, the
            // shooter's view and entity are destroyed.
            for (int i = 0; i <=tilesToTravel; i++) {
                var count = i;
                if (count == tilesToTravel) {
                    subject.After(count*directionalSpeed, (e) => {
                        subject.view.DestroyView();
                        pool.DestroyEntity(subject);
                    });
                }
                else {
                    subject.After(count*directionalSpeed, (e) => {
                        // Cells are read through GetHighestEntityIfValid, and a null result is
                        // skipped.
                        Entity hitEntity = grid.GetHighestEntityIfValid(startPos + new IntVector2(count * direction.x, count * direction.y));
                        if (hitEntity!=null && hitEntity!=subject && hitEntity.type!="EmptyField" && hitEntity.canBeHit && hitEntity.destructable) {
                            this.hitEntity.HitPosition(hitEntity, 1, match);
                        }
                        
                    });
                   
                }
               
            }

        }

        #region Level Editor
        /// <summary>
        /// Each loop starts at sprite index 1, so every configuration written is a hitpoint count
        /// of 1 or more. Sprite 0 of the plain shooter serves only as the group icon.
        /// </summary>
        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
            var brushes = new List<ABrush>();

            var sprites = levelEditorViewConfig.shooter.shooterHitpointsView.sprites;
            for (int i = 1; i < sprites.Length; i++) {
                brushes.Add(new SimpleBrush(Layer.Item, "Shooter", "l", i.ToString() , sprites[i]));
            }
            sprites = levelEditorViewConfig.shooter.shooterLeftHitpointsView.sprites;
            for (int i = 1; i < sprites.Length; i++) {
                brushes.Add(new SimpleBrush(Layer.Item, "DirectionShooterLeft", "L" , i.ToString() , sprites[i]));
            }
            sprites = levelEditorViewConfig.shooter.shooterUpHitpointsView.sprites;
            for (int i = 1; i < sprites.Length; i++) {
                brushes.Add(new SimpleBrush(Layer.Item, "DirectionShooterUp", "U" , i.ToString() , sprites[i]));
            }
            sprites = levelEditorViewConfig.shooter.shooterRightHitpointsView.sprites;
            for (int i = 1; i < sprites.Length; i++) {
                brushes.Add(new SimpleBrush(Layer.Item, "DirectionShooterRight", "R" , i.ToString() , sprites[i]));
            }

            sprites = levelEditorViewConfig.shooter.shooterDownHitpointsView.sprites;
            for (int i = 1; i < sprites.Length; i++) {
                brushes.Add(new SimpleBrush(Layer.Item, "DirectionShooterDown", "u" , i.ToString() , sprites[i]));
            }

            sprites = levelEditorViewConfig.shooter.shooterTarget.sprites;
            for (int i = 1; i < sprites.Length; i++) {
                brushes.Add(new SimpleBrush(Layer.Field, "ShooterTarget", "M", i.ToString(), sprites[i]));
            }

            var brushGroup = new BrushGroup("Shooter BrushGroup", levelEditorViewConfig.shooter.shooterHitpointsView.GetSprite(0), brushes);
            brushGroups.Add(brushGroup);
        }

        /// <summary>
        /// The objective type matches the objectiveType that OnInitItem sets on directional
        /// shooters, and autoAmount is set to true.
        /// </summary>
        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives) {
            possibleObjectives.Add(new Objective() {

                type = "Shooter",
                autoAmount = true
            });
        }
        #endregion Level Editor
    }
}
