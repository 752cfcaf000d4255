/*
 * Creates colored free-move gems from certain matches and gives moves back when one is destroyed.
 * Create hands the new entity to events.InitItem, and OnInitItem configures level items with
 * definition "f" to grant one free move. On destruction, a particle effect flies to the moves
 * display, and when the flight time ends the gem's free-move amount is taken off the moves made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
    public class FreeMoveGem : Feature {
        [Inject] Pool pool;
        [Inject] Grid grid;
        [Inject] Events events;
        [Inject] SuperGemCombos combos;
        [Inject] Round round;
        [Inject] BoardView boardView;
        [Inject] IMovesView movesView;
        [Inject] DelayedActionSystem delayedAction;

        [Inject] LevelEditorViewConfig levelEditorViewConfig;

        readonly AssetProxy<GameObject> particlesPrefab = AssetLoader.LoadLater("FX/fx_specialexplosion_01", ".prefab");

        /// <summary>
        /// Used both as the particle flight time and as the delay before the moves change, so the
        /// count changes when the flight ends.
        /// </summary>
        const float PARTICLES_FLY_TIME = 1.0f;

        public FreeMoveGem() {
        }

        public void OnInitItem(Entity e) {
            if (e.definition == "f") {
                EntityColor color = (EntityColor)e.ParseConfiguration(0);
                // Level-defined gems always grant a single free move; only the color is read from
                // the configuration.
                ConfigureEntity(e, e.move.target, color, 1);
            }
        }

        public bool OnProcessMatch(Match match) {
            // Needs blocks in the match and a longest line of at most 3.
            if (match.blockCount > 0 && match.longestLine < 4) {
                Create(match.activeEntity);
                return true;
            }
            return false;
        }

        public bool OnTrigger(Entity e, TriggerType type) {
            if (type == TriggerType.Destroyed && IsFreeMoveGem(e)) {
                GameObject fxParticles = Obj.CreateGameObject(particlesPrefab, boardView, e.position);
                movesView.FlyToMovesValue(fxParticles, PARTICLES_FLY_TIME);
                // Lowering movesMade gives the moves back; the amount is read from e when the
                // delay fires, not when the gem is destroyed.
                delayedAction.After(PARTICLES_FLY_TIME, () => round.movesMade -= e.freeMoves.amount);
                return true;
            }
            return false;
        }

        Entity Create(Entity activeEntity) {
            Entity b                = pool.CreateEntity();
            b.definition            = "f";
            b.configuration         = ((int)activeEntity.color).ToString();
            b.move.target           = activeEntity.gridPosition;
            // The gem takes the active entity's color and cell, and the active entity is marked to
            // be replaced by it.
            activeEntity.replaceBy  = b;
            events.InitItem(b);
            return b;
        }

        public static void ConfigureEntity(Entity e, IntVector2 pos, EntityColor color, int freeMoves) {
            e.type                      = "FreeMoveGem";
            e.move.target               = pos;
            e.position                  = pos;
            e.layer                     = Layer.Item;
            e.swappable                 = true;
            e.trickling                 = true;
            e.matchable                 = true;
            e.triggerBySwapping         = true;
            e.triggerByDestroying       = true;
            e.freeMoves.amount          = freeMoves;
            e.color                     = color;
            e.spriteIndex               = (int)color;
            // A Random color leaves the real color to smart assignment, which looks up definition
            // "o".
            e.needsSmartAssignment      = color == EntityColor.Random;
            e.lookupDefinitionForSmartAssignment = "o";
        }

        public bool IsFreeMoveGem(Entity e) {
            return e != null && e.type == "FreeMoveGem";
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
            List<ABrush> brushes = new List<ABrush>();
            AddColoredBrushes(brushes, levelEditorViewConfig.freeMoveGemSpriteView.sprites, "f");

            BrushGroup brushGroup = new BrushGroup(typeof(FreeMoveGem).Name + " BrushGroup", levelEditorViewConfig.freeMoveGemBrushGroupSprite, brushes);
            brushGroups.Add(brushGroup);
        }

        void AddColoredBrushes(List<ABrush> brushes, Sprite[] gemSprites, string definition) {
            for (int i = 0; i < gemSprites.Length; i++) {
                // One brush per sprite in the editor config, by sprite index.
                brushes.Add(Gem.CreateBrush(typeof(FreeMoveGem).Name, definition, i, gemSprites[i]));
            }
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives) {
            possibleObjectives.Add(new Objective { color = EntityColor.Random, type = "FreeMoveGem" });
        }
    }
}
