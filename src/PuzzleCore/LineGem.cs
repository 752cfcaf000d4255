/*
 * Makes line gems from a straight match of four and, when one is destroyed, sweeps explosions
 * along its row or column. Execute starts two sweeps from the gem's cell in opposite directions
 * and can add parallel sweeps from diagonal offsets. Each sweep step waits half the move system's
 * time per unit, explodes the item there and schedules the next step. A sweep ends when it leaves
 * the visible board or reaches an item that blocks supergem propagation. Only entities that
 * existed when the sweep began are exploded; other cells only show the effect.
 */
using System.Collections.Generic;
using System.Linq;

namespace PuzzleCore {
    public static class EntityLineGemExtensions {
        public static bool IsLineGem(this Entity e) {
            return e != null && e.type == "LineGem";
        }
    }

    public class LineGem : Feature {
        [Inject] Pool pool;
        [Inject] Grid grid;
        [Inject] Explosions explosion;
        [Inject] DelayedActionSystem delayedActionSystem;
        [Inject] MoveSystem moveSystem;
        [Inject] Events events;

        [Inject] LevelEditorViewConfig levelEditorViewConfig;

        float PropagationDelay {
            // Here this value is only the wait before the extra parallel sweeps start.
            get { return (moveSystem.timePerUnit / 2); }    // Propagation speed = moveSpeed
        }

        public LineGem() {
        }

        public void OnInitItem(Entity e) {
            // The definition itself is the direction, "H" or "V", and is also used in the prefab
            // name.
            if (DefinitionIsLineGem(e)) {
                EntityColor color = (EntityColor)e.ParseConfiguration(0);
                ConfigureEntity(e, e.move.target, color, e.definition);
            }
        }

        public void OnRegisterAssetProxiesToPreload() {
            AssetLoader.RegisterEntityViewAssetProxy("LineGemH");
            AssetLoader.RegisterEntityViewAssetProxy("LineGemV");
        }

        public bool OnProcessMatch(Match match) {
            // Only a single line of exactly four entities qualifies.
            if (match.lineCount == 1 && match.totalLineLength == 4) {
                int prevXPos = match.activeEntity.swap.from.x;
                int currentXPos = match.activeEntity.gridPosition.x;
                // If the active entity kept its column, the swap was vertical and the gem is "V":
                // moving from (3, 5) to (3, 4) gives "V", and from (2, 4) to (3, 4) gives "H".
                string direction = prevXPos == currentXPos ? "V" : "H";
                Create(match.activeEntity, direction);
                return true;
            }
            return false;
        }

        public bool OnTrigger(Entity e, TriggerType type) {
            if (type == TriggerType.Destroyed && IsLineGem(e)) {
                Execute(e);
                return true;
            }
            return false;
        }

        public void Execute(Entity e) {
            e.triggered = true;
            // Captured once and shared by every step, so entities added to the board after this
            // moment are not exploded by any part of the sweep.
            float startTime = Engine.time;
            IntVector2 origin = e.gridPosition;

            bool horizontal = e.lineGem.horizontal;
            bool vertical = e.lineGem.vertical;

            // The first call explodes the origin and sweeps toward +1; the second only propagates
            // toward -1, so the origin is not exploded twice.
            ExplodeNow(e.gridPosition, IntVector2.one, startTime, horizontal, vertical, false);
            ExplodeNow(e.gridPosition, IntVector2.one * -1, startTime, horizontal, vertical, true);

            if (e.lineGem.additionalLinesToEachSide > 0) {
                // Offsets step by 2 on both axes, and each starts after one propagation delay.
                // With one extra line per side they are (-1, -1), (-1, 1), (1, -1) and (1, 1), and
                // each sweep moves in the signs of its own offset.
                for (int x = -1 * e.lineGem.additionalLinesToEachSide; x <= e.lineGem.additionalLinesToEachSide; x += 2) {
                    for (int y = -1 * e.lineGem.additionalLinesToEachSide; y <= e.lineGem.additionalLinesToEachSide; y += 2) {
                        IntVector2 direction = new IntVector2(x, y);
                        delayedActionSystem.After(PropagationDelay, () => {
                            ExplodeNow(origin + direction, direction, startTime, horizontal, vertical, false);
                        });
                    }
                }
            }
        }

        void ExplodeNow(IntVector2 origin, IntVector2 directions, float startTime, bool horizontal, bool vertical, bool onlyPropagate) {
            Entity item = grid.GetLowestEntityIfValid(origin);
            if (horizontal) {
                ExplodeAndPropagate(item, origin, new IntVector2(directions.x, 0), startTime, onlyPropagate);
            }
            if (vertical) {
                // When both flags are set, the horizontal pass already exploded the origin, so the
                // vertical pass only propagates.
                ExplodeAndPropagate(item, origin, new IntVector2(0, directions.y), startTime, onlyPropagate || horizontal);
            }
        }

        public void ExplodeAndPropagate(Entity item, IntVector2 gridPosition, IntVector2 delta, float startTime, bool onlyPropagate) {
            if (!onlyPropagate) {
                Explode(item, gridPosition, startTime);
            }
            IntVector2 pos = gridPosition;
            // If the grid item at this cell is not the entity just handled, the position is not
            // advanced, so the next step comes back to this cell and explodes that item.
            Entity itemAtPos = grid.GetItemIfValid(gridPosition);
            if (itemAtPos == null || item == itemAtPos) { // only when we are about to explode an entity on the grid with a fresh explosion, the propagation chain continues
                pos += delta;
            }
            Propagate(pos, delta, startTime);
        }

        void Propagate(IntVector2 gridPosition, IntVector2 delta, float startTime) {
            // Once the position leaves the visible board, no further step is scheduled.
            if (grid.IsValidPositionOnVisibleBoard(gridPosition)) {
                Entity item = grid.GetItemIfValid(gridPosition);
                float moveTime = (moveSystem.timePerUnit / 2);    // Propagation speed = moveSpeed
                // The item is read now, when the step is scheduled. A blocking item is exploded
                // after the delay, but no further step follows, so it ends the sweep in this
                // direction.
                if (item != null && item.blockSupergemPropagation) {
                    delayedActionSystem.After(moveTime, () => Explode(item, gridPosition, startTime));
                }
                else {
                    delayedActionSystem.After(moveTime, () => ExplodeAndPropagate(item, gridPosition, delta, startTime, false));
                }
            }
        }

        void Explode(Entity e, IntVector2 gridPosition, float startTime) {
            // Only entities added before the sweep started are exploded; for a newer entity or an
            // empty cell, the effect is only shown, and only on the visible board.
            if (e != null && e.timeAddedToEntities < startTime) {
                explosion.Explode(e);
            } else if (grid.IsValidPositionOnVisibleBoard(gridPosition)) {
                explosion.Show(gridPosition);
            }
        }

        Entity Create(Entity activeEntity, string lineGemDirection) {
            Entity l                = pool.CreateEntity();
            // The direction string is stored as the definition, so OnInitItem can read it back.
            l.definition            = lineGemDirection;
            l.configuration         = ((int)activeEntity.color).ToString();
            l.move.target           = activeEntity.gridPosition;
            activeEntity.replaceBy  = l;
            events.InitItem(l);
            return l;
        }

        public void OnEntityViewCreated(Entity e) {
            e.view.SetIdleAnimation("linegem_idle");
        }

        public static void ConfigureEntity(Entity e, IntVector2 pos, EntityColor color, string lineGemDirection) {
            e.type                      = "LineGem";
            e.move.target               = pos;
            e.position                  = pos;
            e.layer                     = Layer.Item;
            e.prefab                    = "LineGem" + lineGemDirection;
            e.swappable                 = true;
            e.trickling                 = true;
            e.matchable                 = true;
            e.triggerBySwapping         = true;
            e.triggerByDestroying       = true;
            // Exactly one flag is set for "H" or "V"; any other string leaves both false, and
            // ExplodeNow then explodes and sweeps nothing.
            e.lineGem.vertical          = lineGemDirection == "V";
            e.lineGem.horizontal        = lineGemDirection == "H";
            e.color                     = color;
            e.spriteIndex               = (int)color;
            e.needsSmartAssignment      = color == EntityColor.Random;
            e.lookupDefinitionForSmartAssignment = "o";
        }

        bool Blocked(Entity e) {
            return e != null && e.blockSupergemPropagation;
        }

        bool WillExplode(Entity e) {
            return e != null;
        }

        bool DefinitionIsLineGem(Entity e) {
            return e.definition == "H" || e.definition == "V";
        }

        public static bool IsLineGem(Entity e) {
            return e != null && e.type == "LineGem";
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
            List<ABrush> brushes = new List<ABrush>();
            // The count comes from the horizontal sprites, so the vertical sprite array needs at
            // least as many entries; each index adds both an H and a V brush.
            for (int i = levelEditorViewConfig.lineGemHorizontalSpriteView.sprites.Length, c = 0; c < i; c++) {
                brushes.Add(Gem.CreateBrush("LineGem", "H", c, levelEditorViewConfig.lineGemHorizontalSpriteView.sprites[c]));
                brushes.Add(Gem.CreateBrush("LineGem", "V", c, levelEditorViewConfig.lineGemVerticalSpriteView.sprites[c]));
            }

            BrushGroup brushGroup = new BrushGroup("LineGem BrushGroup", levelEditorViewConfig.lineGemBrushGroupSprite, brushes);
            brushGroups.Add(brushGroup);
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives) {
            possibleObjectives.Add(new Objective { color = EntityColor.Random, type = "LineGem" });
        }
    }
}
