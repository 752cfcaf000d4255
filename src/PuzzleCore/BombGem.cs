/*
 * Turns matches with two lines into colored bomb gems and detonates a gem when it gets a hitpoint
 * trigger. Execute hits the gem itself unless it was matched, then schedules a delayed hit for
 * each other cell in the square around it. Each delay is based on distance, so the blast spreads
 * outward over the configured propagation duration. All delayed hits of one blast share a list of
 * blockers, so a blocking item hit early spares later cells in its direction. Every entity caught
 * by a blast, and each matched entity near a matched gem, gets the same removal time: now plus the
 * propagation duration plus the hit duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleCore {
    public static class EntityBombGemExtensions {
        public static bool IsBombGem(this Entity e) {
            return e != null && e.type == "BombGem";
        }
    }

    [Serializable]
    public class BombGemAnimationConfig {
        /// <summary>
        /// One total spread time per radius, indexed by radius - 1; with the default length of 2,
        /// only SMALL_RADIUS and BIG_RADIUS have an entry.
        /// </summary>
        public float[] propagationDuration = new float[2];
        public float hitDuration = 0.4f;
    }

    public class BombGem : Feature {
        [Inject] Pool pool;
        [Inject] Grid grid;
        [Inject] HitEntity hitEntity;
        [Inject] DelayedActionSystem delayedActionSystem;
        [Inject] BoardView boardView;
        [Inject] MoveSystem moveSystem;
        [Inject] Events events;
        [Inject] Configuration configuration;

        public const int SMALL_RADIUS = 1;
        public const int BIG_RADIUS = 2;

        /// <summary>
        /// Small and big blast particles, picked by radius - 1 in Execute.
        /// </summary>
        AssetProxy<GameObject>[] explosions = new AssetProxy<GameObject>[] { AssetLoader.LoadLater("FX/fx_bombgem_explosion_small", ".prefab"), AssetLoader.LoadLater("FX/fx_bombgem_explosion_big", ".prefab") };
        [Inject] LevelEditorViewConfig levelEditorViewConfig;

        BombGemAnimationConfig AnimationConfig {
            get { return configuration.core.animations.bombGem; }
        }

        float GetPropagationDuration(int radius) {
            return this.AnimationConfig.propagationDuration[radius - 1];
        }

        public void OnInitItem(Entity e) {
            if (e.definition == "b") {
                EntityColor color = (EntityColor)e.ParseConfiguration(0);
                // Level-defined gems always get the small radius; only the first configuration
                // value, the color, is read.
                ConfigureEntity(e, e.move.target, color, SMALL_RADIUS);
            }
        }

        public bool OnProcessMatch(Match match) {
            bool processed = false;

            // New bomb gem
            if (match.lineCount == 2 && match.longestLine <= 4) {
                Create(match.activeEntity);
                processed = true;
            }

            // Bomb explode
            Entity bombGem = match.entities.FirstOrDefault(IsBombGem);
            // Only the first bomb gem in the match is considered. Matched entities within its
            // radius by CrudeDistance are held until its spread and hit end, the same moment
            // Execute gives the cells it hits. This runs whether or not a gem was created, but
            // only creation sets the return value.
            if (bombGem != null) {
                float timeToRemove = Engine.time + GetPropagationDuration(bombGem.bombGem.radius) + this.AnimationConfig.hitDuration;
                foreach (Entity e in match.entities) {
                    if (bombGem.gridPosition.CrudeDistance(e.gridPosition) <= bombGem.bombGem.radius) {
                        e.timeToRemove = timeToRemove;
                    }
                }
            }

            return processed;
        }

        public bool OnTrigger(Entity e, TriggerType type, Match match) {
            // Any other trigger type returns false.
            if (type == TriggerType.Hitpoint && IsBombGem(e)) {
                Engine.Log("BombGem", type + " " + e + " " + (match != null ? match.ToLogString() : String.Empty));
                Execute(e, match);
                return true;
            }
            return false;
        }

        public void OnEntityViewCreated(Entity e) {
            e.view.SetIdleAnimation("bombgem_idle");
        }

        public void OnRegisterAssetProxiesToPreload() {
            AssetLoader.RegisterEntityViewAssetProxy("BombGem");
        }

        public void Execute(Entity bombEntity, Match match = null) {
            List<IntVector2> blockingPropagation = new List<IntVector2>();

            // A matched gem already has its removal time from OnProcessMatch, so only an unmatched
            // gem is hit here.
            if (!bombEntity.matched) {
                float timeToRemove = Engine.time + GetPropagationDuration(bombEntity.bombGem.radius) + this.AnimationConfig.hitDuration;
                Hit(bombEntity, timeToRemove, match);
            }

            // Radius 1 picks the small particles, radius 2 the big ones.
            AssetProxy<GameObject> explodeParticlesPrefab = explosions[bombEntity.bombGem.radius - 1];
            Obj.CreateGameObject(explodeParticlesPrefab.asset, boardView, bombEntity.gridPosition);

            // Covers the square of side 2 * radius + 1 around the gem. Sign variants are skipped
            // where x or y is 0, so each cell is queued once.
            for (int x = 0; x <= bombEntity.bombGem.radius; x++) {
                for (int y = 0; y <= bombEntity.bombGem.radius; y++) {
                    if (x != 0 || y != 0) {
                        HitLater(bombEntity, new IntVector2(x, y), blockingPropagation, match);
                        if (y != 0) HitLater(bombEntity, new IntVector2(x, -y), blockingPropagation, match);
                        if (x != 0 && y != 0) HitLater(bombEntity, new IntVector2(-x, -y), blockingPropagation, match);
                        if (x != 0) HitLater(bombEntity, new IntVector2(-x, y), blockingPropagation, match);
                    }
                }
            }
        }

        void HitLater(Entity bombEntity, IntVector2 delta, List<IntVector2> blockingPropagation, Match match) {
            IntVector2 origin = bombEntity.gridPosition;
            int radius = bombEntity.bombGem.radius;
            float totalPropagationDuration = GetPropagationDuration(radius);
            float hitDuration = this.AnimationConfig.hitDuration;
            // The delay grows linearly with CrudeDistance: with radius 2 and a propagation
            // duration of 0.6, cells at distance 1 are hit at 0.3 and those at distance 2 at 0.6.
            int distance = IntVector2.zero.CrudeDistance(delta);
            float time = totalPropagationDuration * (distance / (float)radius);
            // Fixed when the hit is scheduled, so every cell of one blast shares the removal time,
            // whatever its own delay.
            float timeToRemove = Engine.time + totalPropagationDuration + hitDuration;

            delayedActionSystem.After(time, () => {
                IntVector2 pos = origin + delta;
                Entity item = grid.GetItemIfValid(pos);
                // The grid is read only when the delay fires, so it sees the item present at that
                // moment; entities of the triggering match are skipped.
                if (item != null && (match == null || !match.entities.Contains(item))) {
                    if (!IsBlocked(delta, blockingPropagation)) {
                        Hit(item, timeToRemove, match);
                    }
                    // A blocker that is not itself shielded is still hit, then records its offset
                    // so later cells in its direction are spared.
                    if (item.blockSupergemPropagation) {
                        blockingPropagation.Add(delta);
                    }
                }
            });
        }

        bool IsBlocked(IntVector2 delta, List<IntVector2> blockingPropagation) {
            // Blocked when a recorded blocker has the same sign pattern: a blocker at (1, 1)
            // shields every cell with positive x and y, while one at (1, 0) shields only cells
            // with positive x and y equal to 0.
            IntVector2 sign = new IntVector2(Math.Sign(delta.x), Math.Sign(delta.y));
            for (int i = 0; i < blockingPropagation.Count; i++) {
                IntVector2 other = blockingPropagation[i];
                if (Math.Sign(other.x) == sign.x && Math.Sign(other.y) == sign.y) {
                    return true;
                }
            }
            return false;
        }

        void Hit(Entity e, float timeToRemove, Match match) {
            // Every hit has strength 1 and carries the shared removal time.
            hitEntity.HitPosition(e, 1, match, timeToRemove);
        }

        Entity Create(Entity activeEntity) {
            Entity b                = pool.CreateEntity();
            b.definition            = "b";
            // The new gem takes the active entity's color, stored as text, and its cell; the
            // active entity is marked to be replaced by it, and events.InitItem finishes the
            // setup.
            b.configuration         = ((int)activeEntity.color).ToString();
            b.move.target           = activeEntity.gridPosition;
            activeEntity.replaceBy  = b;
            events.InitItem(b);
            return b;
        }

        public static void ConfigureEntity(Entity e, IntVector2 pos, EntityColor color, int bomGemRadius) {
            e.type                      = "BombGem";
            e.move.target               = pos;
            e.position                  = pos;
            e.layer                     = Layer.Item;
            e.swappable                 = true;
            e.trickling                 = true;
            e.matchable                 = true;
            e.triggerBySwapping         = true;
            e.triggerByHitting          = true;
            e.bombGem.radius            = bomGemRadius;
            e.spriteIndex               = (int)color;
            e.color                     = color;
            // A Random color leaves the real color to smart assignment, which looks up definition
            // "o".
            e.needsSmartAssignment      = color == EntityColor.Random;
            e.lookupDefinitionForSmartAssignment = "o";
        }

        public static bool IsBombGem(Entity e) {
            return e != null && e.type == "BombGem";
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
            List<ABrush> brushes = new List<ABrush>();
            // One colored brush per sprite in the editor config, by sprite index.
            AddColoredBrushes(brushes, levelEditorViewConfig.bombGemSpriteView.sprites, "b");

            BrushGroup brushGroup = new BrushGroup(typeof(BombGem).Name + " BrushGroup", levelEditorViewConfig.bombGemBrushGroupSprite, brushes);
            brushGroups.Add(brushGroup);
        }

        void AddColoredBrushes(List<ABrush> brushes, Sprite[] gemSprites, string definition) {
            for (int i = 0; i < gemSprites.Length; i++) {
                brushes.Add(Gem.CreateBrush(typeof(BombGem).Name, definition, i, gemSprites[i]));
            }
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives) {
            possibleObjectives.Add(new Objective { color = EntityColor.Random, type = "BombGem" });
        }
    }
}
