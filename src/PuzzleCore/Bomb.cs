/*
 * Creates and runs bomb items whose radius picks one of five fixed blast shapes. A match with
 * enough entities in lines, or one involving blocks, places a new bomb. Create stores the radius
 * as the entity's configuration text, and OnInitItem reads it back for level items with definition
 * "b"; both paths finish in Init. Any trigger on a bomb with a positive radius calls Explode,
 * which hits the bomb and every entity under its shape after a short delay. OnTap only previews
 * that shape with indicator effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
    public class Bomb : Feature {
        [Inject]
        Pool pool;

        [Inject]
        Grid grid;

        [Inject]
        HitEntity hitEntity;

        [Inject]
        Explosions explosions;

        [Inject]
        ViewFactory viewFactory;

        [Inject]
        Sounds sounds;

        [Inject]
        BoardView boardView;

        [Inject]
        TrackingData trackingData;

        [Inject]
        Events events;

        /// <summary>
        /// Indicator effect spawned on each cell that OnTap previews.
        /// </summary>
        readonly AssetProxy<GameObject> indicateEffectPrefab = AssetLoader.LoadLater("FX/IndicateEffect", ".prefab");

        /// <summary>
        /// Passed as hitDelay to every explosion a bomb starts, so the bomb and all its targets are
        /// hit after the same delay.
        /// </summary>
        const float scaleTime = 0.4f;
        const float maxScale = 2.5f;
        /// <summary>
        /// Blast shapes keyed by radius, as offsets from the bomb's cell; (0, 0) is never listed
        /// because Explode hits the bomb itself separately. Radius 1 is the four orthogonal
        /// neighbours, 2 the ring of 8, 3 a 5x5 square without corners (20 cells), 4 a rounded 7x7
        /// (36) and 5 a rounded 9x9 (68). Keys must stay 1 to Count with no gaps, because
        /// preloading and OnProcessMatch treat Count as the largest radius.
        /// </summary>
        readonly Dictionary<int, IntVector2[]> bombPatterns = new Dictionary<int, IntVector2[]> {
            {
                1, new [] {
                    new IntVector2(0, -1),
                    new IntVector2(-1, 0), new IntVector2(1, 0),
                    new IntVector2(0, 1),
                }
            },
            {
                2, new [] {
                    new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1),
                    new IntVector2(-1, 0), new IntVector2(1, 0),
                    new IntVector2(-1, 1), new IntVector2(0, 1), new IntVector2(1, 1),
                }
            },
            {
                3, new [] {
                                   new IntVector2(-1, -2), new IntVector2(0, -2), new IntVector2(1, -2),
                        new IntVector2(-2, -1), new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1), new IntVector2(2, -1),
                        new IntVector2(-2,  0), new IntVector2(-1,  0), new IntVector2(1, 0), new IntVector2(2, 0),
                        new IntVector2(-2,  1), new IntVector2(-1,  1), new IntVector2(0,  1), new IntVector2(1, 1), new IntVector2(2, 1),
                                   new IntVector2(-1,  2), new IntVector2(0,  2), new IntVector2(1,  2),
                }
            },
            {
                4, new [] {
                                      new IntVector2(-1, -3), new IntVector2(0, -3), new IntVector2(1, -3),
                           new IntVector2(-2, -2), new IntVector2(-1, -2), new IntVector2(0, -2), new IntVector2(1, -2), new IntVector2(2, -2),
                new IntVector2(-3, -1), new IntVector2(-2, -1), new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1), new IntVector2(2, -1), new IntVector2(3, -1),
                new IntVector2(-3,  0), new IntVector2(-2,  0), new IntVector2(-1,  0),                         new IntVector2(1,  0), new IntVector2(2,  0), new IntVector2(3, 0),
                new IntVector2(-3,  1), new IntVector2(-2,  1), new IntVector2(-1,  1), new IntVector2(0,  1), new IntVector2(1,  1), new IntVector2(2,  1), new IntVector2(3, 1),
                           new IntVector2(-2,  2), new IntVector2(-1,  2), new IntVector2(0,  2), new IntVector2(1, 2), new IntVector2(2,  2),
                                      new IntVector2(-1,  3), new IntVector2(0,  3), new IntVector2(1, 3),
                }
            },
            {
                5, new [] {
                                                new IntVector2(-2, -4), new IntVector2(-1, -4), new IntVector2(0, -4), new IntVector2(1, -4), new IntVector2(2, -4),
                                     new IntVector2(-3, -3), new IntVector2(-2, -3), new IntVector2(-1, -3), new IntVector2(0, -3), new IntVector2(1, -3), new IntVector2(2, -3), new IntVector2(3, -3),
                          new IntVector2(-4, -2), new IntVector2(-3, -2), new IntVector2(-2, -2), new IntVector2(-1, -2), new IntVector2(0, -2), new IntVector2(1, -2), new IntVector2(2, -2), new IntVector2(3, -2), new IntVector2(4, -2),
                          new IntVector2(-4, -1), new IntVector2(-3, -1), new IntVector2(-2, -1), new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1), new IntVector2(2, -1), new IntVector2(3, -1), new IntVector2(4, -1),
                          new IntVector2(-4,  0), new IntVector2(-3,  0), new IntVector2(-2,  0), new IntVector2(-1,  0),                         new IntVector2(1, 0), new IntVector2(2, 0), new IntVector2(3, 0), new IntVector2(4, 0),
                          new IntVector2(-4,  1), new IntVector2(-3,  1), new IntVector2(-2,  1), new IntVector2(-1,  1), new IntVector2(0,  1), new IntVector2(1, 1), new IntVector2(2, 1), new IntVector2(3, 1), new IntVector2(4, 1),
                          new IntVector2(-4,  2), new IntVector2(-3,  2), new IntVector2(-2,  2), new IntVector2(-1,  2), new IntVector2(0,  2), new IntVector2(1, 2), new IntVector2(2, 2), new IntVector2(3, 2), new IntVector2(4, 2),
                                     new IntVector2(-3,  3), new IntVector2(-2,  3), new IntVector2(-1,  3), new IntVector2(0,  3), new IntVector2(1, 3), new IntVector2(2, 3), new IntVector2(3, 3),
                                                new IntVector2(-2,  4), new IntVector2(-1,  4), new IntVector2(0,  4), new IntVector2(1, 4), new IntVector2(2, 4),
                }
            }
        };

        public Bomb() {
        }

        public void OnRegisterAssetProxiesToPreload() {
            // Registers one view asset per shape, Bomb1 up to Bomb5, matching the prefab name Init
            // builds from the radius.
            for (int i = 0; i < bombPatterns.Count; i++) {
                AssetLoader.RegisterEntityViewAssetProxy("Bomb" + (i + 1));
            }
        }

        public void OnInitItem(Entity e) {
            // The first configuration value is the radius; above 5 the pattern lookups in Explode
            // and OnTap throw KeyNotFoundException, and zero or less leaves the bomb inert.
            if (e.definition == "b") {
                Init(e, e.ParseConfiguration(0));
            }
        }

        public bool OnProcessMatch(Match match) {
            // Checked first: a match involving blocks whose lines total fewer than 5 entities
            // always gets a radius-2 bomb.
            if (match.blockCount > 0 && match.totalLineLength < 5) {
                Create(match.activeEntity.gridPosition, 2);
                return true;
            }
            if (match.entitiesInLines >= 4) {
                // Exactly 4 entities give radius 1; more give entitiesInLines - 2, capped at the
                // largest shape, so 5 gives 3, 6 gives 4, and 7 or more give 5.
                int radius = match.entitiesInLines == 4 ? 1 : Math.Min(bombPatterns.Count, match.entitiesInLines - 2);
                Create(match.activeEntity.gridPosition, radius);
                return true;
            }
            return false;
        }

        public Entity Create(IntVector2 pos, int radius) {
            // Unlike level items, a created bomb is placed in the grid and given a view right
            // away.
            Entity bombEntity          = pool.CreateEntity(true);
            bombEntity.definition      = "b";
            bombEntity.configuration   = radius.ToString();
            bombEntity.layer           = Layer.Item;
            bombEntity.move.target     = pos;
            bombEntity.position        = pos;

            grid.SetItem(pos, bombEntity);

            Init(bombEntity, radius);
            viewFactory.Create(bombEntity);
            // Only bombs made here add to the supergem count; bombs loaded through OnInitItem do
            // not.
            trackingData.supergems++;
            return bombEntity;
        }
        void Init(Entity e, int radius) {
            e.type                      = "Bomb";
            e.prefab                    = "Bomb" + radius;
            e.swappable                 = true;
            e.trickling                 = true;
            e.triggerBySwapping         = true;
            e.triggerByDoubleTapping    = true;
            e.triggerByHitting          = true;
            // Hits alone never remove a bomb; Explode turns this on just before the bomb is hit by
            // its own explosion.
            e.destroyOnZeroHitpoints    = false;
            e.bomb.radius               = radius;
        }

        /// <summary>
        /// Any trigger type sets the bomb off, as long as it has a radius.
        /// </summary>
        public bool OnTrigger(Entity subject, TriggerType type, Match match) {
            if (subject.bomb.radius > 0) {
                Explode(subject, match);
                return true;
            }
            return false;
        }

        public void Explode(Entity subject, Match match) {
            // With one hitpoint and removal enabled, the single hit from its own explosion
            // destroys the bomb.
            subject.hitpoints = 1;

            subject.destroyOnZeroHitpoints = true;
            explosions.Explode(subject, hitDelay: scaleTime);

            IntVector2[] pattern = bombPatterns[subject.bomb.radius];
            foreach (IntVector2 pos in pattern) {
                // Any shape cell for which no entity comes back is skipped.
                Entity item = grid.GetLowestEntityIfValid(subject.gridPosition + pos);
                if (item != null) {
                    // Another bomb inside the blast has trickling cleared before it is hit. The
                    // match is passed on with each hit.
                    if (item.bomb.radius > 0) {
                        item.trickling = false;
                    }
                    explosions.Explode(item, hitDelay: scaleTime, match: match);
                }
            }
            // One sound per bomb, however many cells are hit.
            sounds.explosion.Play();
        }

        public virtual bool OnCheckForValidTriggerBySwapping(Entity triggeredEntity) {
            return triggeredEntity.type == "Bomb";
        }

        public void OnTap(Entity subject) {
            // Only a bomb with a radius that is not moving shows a preview; nothing is hit here.
            if (subject.bomb.radius > 0 && !subject.move.active) {
                IntVector2[] pattern = bombPatterns[subject.bomb.radius];
                foreach (IntVector2 pos in pattern) {
                    IntVector2 targetPos = subject.gridPosition + pos;
                    if (grid.IsValidPosition(targetPos)) {
                        Entity e = grid.GetField(targetPos);
                        // Indicators go on empty cells and on cells whose field entity does not
                        // block. This reads the grid field, not the lowest entity that Explode
                        // hits.
                        if (e == null || !e.blocking) {
                            Obj.CreateGameObject(indicateEffectPrefab, boardView, targetPos);
                        }
                    }
                }
            }
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
            List<ABrush> brushes = new List<ABrush>();
            Sprite groupSprite = null;

            // Brushes cover radii 1 to 5, matching the pattern table. A prefab without a
            // SpriteRenderer gets no brush, and the first sprite found becomes the group icon,
            // which stays null if none is found.
            for (int i = 1; i <= 5; i++) {
                GameObject asset = AssetLoader.Load<GameObject>("Entities/Bomb" + i, ".prefab", true);
                SpriteRenderer spriteRender = asset.GetComponent<SpriteRenderer>();
                if (spriteRender != null) {
                    brushes.Add(new SimpleBrush(Layer.Item, "Bomb", "b" + i, String.Empty, spriteRender.sprite));

                    if (groupSprite == null) {
                        groupSprite = spriteRender.sprite;
                    }
                }
            }

            brushGroups.Add(new BrushGroup("Bomb", groupSprite, brushes));
        }
    }
}
