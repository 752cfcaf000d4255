/*
 * Runs the first-start tutorial as a coroutine on the injected board. Run returns null when the
 * FastFlow cheat is on or the tutorial is disabled; otherwise it returns an enumerator for the
 * tutorial. The tutorial seeds every spawner queue with a fixed gem layout, waits for the board to
 * settle, and shows a panda prefab with localized text. It then runs three steps, each placing
 * overlay gem sprites on chosen cells, waiting for a touch on one of them, and resolving that gem
 * group through the gem system and the events. A shared wait condition makes each step start only
 * after all movement and removal has finished, and funnel tracking is told about steps 1 to 3.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Cheats;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Tutorial {
    using PuzzleCore;

    public class TutorialSequencer : Controller {
        [Inject]
        private Round _round;

        [Inject]
        private BoardView _boardView;

        [Inject]
        private LevelConfigModel _config;

        [Inject]
        private Grid _grid;

        [Inject]
        private Events _events;

        [Inject]
        protected Pool _pool;

        [Inject]
        private GemSystem _gemSystem;

        [Inject]
        private MoveSystem _moveSystem;

        [Inject]
        private RemoveEntitySystem _removeEntitySystem;

        [Alsanor.DiamondDash.Foundation.Injection.Inject]
        private IFunnelTracking _funnelTracking;

        /// <summary>
        /// Asset proxies are created when the class is loaded, and their .asset is read only when
        /// an instance is created from them.
        /// </summary>
        private static readonly AssetProxy<TutorialPandaView> _firstTutorialPanda = PrefabLoader.LoadLater<TutorialPandaView>("FirstTutorial");

        private static readonly AssetProxy<GemSpriteView> _gemAsset = PrefabLoader.LoadLater<GemSpriteView>("TutorialGem");

        public TutorialSequencer() {
        }

        /// <summary>
        /// Returns null when nothing should run, so callers must treat a null result as "no
        /// tutorial" rather than iterating it.
        /// </summary>
        public IEnumerator Run() {
            if (Cheating.IsEnabled(Cheating.Cheat.FastFlow)) {
                return null;
            }
            if (_config.MetagameConfiguration.IsTutorialEnabled) {
                return RunFirstAppStartTutorial();
            }
            return null;
        }

        private IEnumerator RunFirstAppStartTutorial() {
            // This one WaitUntil is yielded several times, and its predicate is checked again each
            // time it is yielded. It holds the tutorial until no entity is moving and the remove
            // system has no pending or finished removals.
            var waitForSettledGems = new WaitUntil(() => !_moveSystem.HasMovingEntities && !_removeEntitySystem.didOrWillRemoveEntities);
            _events.EnableFadedOutBackgroundOverlay(true);

            // The spawner queues are filled before the first yield, so the first gems that spawn
            // come from the tutorial layout rather than random ones.
            FillSpawnQueueWithStartupGems();
            // The tutorial waits one frame, then one second, and then waits until the gems have
            // settled after falling in.
            yield return null;
            yield return new WaitForSeconds(1f);
            yield return waitForSettledGems;

            var panda = PrefabLoader.Create(_firstTutorialPanda.asset, _boardView);
            // Uses one row less than the grid height, matching the gem rows the spawners fill. For
            // a grid of size (7, 9) this gives (7, 8), and the panda is placed at local (0.85*6,
            // 0.5*7) = (5.1, 3.5).
            var gridPos = _grid.size;
            gridPos.y--;

            panda.transform.localPosition = new Vector3(0.85f * (gridPos.x - 1), 0.5f * (gridPos.y - 1), 0);
            _funnelTracking.TrackIntroIngameTutorialTap(1);

            panda.SetText(L.Format("textHowToPlay1"));
            // Coordinates are (column, height) with height 0 at the bottom. The first entry is the
            // cell whose group is actually resolved, so it must belong to the group being taught.
            yield return ConfigureGemGroupTutorial(new List<IntVector2> {
                 new IntVector2 (0, 2),
                 new IntVector2 (1, 2),
                 new IntVector2 (2, 2)
            });
            yield return waitForSettledGems;
            _funnelTracking.TrackIntroIngameTutorialTap(2);

            panda.SetText(L.Format("textHowToPlay2"));
            yield return ConfigureGemGroupTutorial(new List<IntVector2> {
                 new IntVector2 (0, 2),
                 new IntVector2 (1, 2),
                 new IntVector2 (1, 3),
                 new IntVector2 (2, 2)
            });
            yield return waitForSettledGems;
            _funnelTracking.TrackIntroIngameTutorialTap(3);

            panda.SetText(L.Format("textHowToPlay3"));
            yield return ConfigureGemGroupTutorial(new List<IntVector2> {
                 new IntVector2 (0, 1),
                 new IntVector2 (0, 2),
                 new IntVector2 (1, 2),
                 new IntVector2 (0, 3)
            });

            // The overlay is switched off, matching the call at the start of the tutorial, and the
            // panda is removed before the last settle wait.
            _events.EnableFadedOutBackgroundOverlay(false);
            GameObject.Destroy(panda.gameObject);

            yield return waitForSettledGems;
        }

        /// <summary>
        /// Puts an overlay sprite on each listed cell and waits until a touch starts on any of
        /// them. It then builds and processes the group of the first listed cell, removes the
        /// overlays, and yields one frame. If ProcessGemGroupInput returns false, nothing is
        /// processed, but the step still ends.
        /// </summary>
        private IEnumerator ConfigureGemGroupTutorial(List<IntVector2> gemPositions) {
            var gems = new List<GemSpriteView>();
            for (var i = 0; i < gemPositions.Count; i++) {
                var gemSprite = SpawnTutorialGemAtGridPosition(gemPositions[i]);
                gems.Add(gemSprite);
            }

            // The predicate is evaluated every frame. Only a touch on one of the listed cells ends
            // the wait; touches anywhere else are ignored.
            yield return new WaitUntil(() => HasTouchedTutorialGems(ref gemPositions));

            // The group always comes from gemPositions[0], whichever listed cell was touched.
            var item = _grid.GetItem(gemPositions[0]);
            var group = _gemSystem.AssembleGemGroup(item);

            HashSet<Entity> additionalGems;
            if (_events.ProcessGemGroupInput(item, group, out additionalGems)) {
                _events.ProcessValidGemGroup(item, group, additionalGems);
            }

            for (var i = 0; i < gems.Count; i++) {
                GameObject.Destroy(gems[i].gameObject);
            }

            yield return null;
        }

        /// <summary>
        /// Builds a gem entity for a spawner queue. Its position and its move target are both the
        /// final cell, and spawnedBy links it to the spawner's id.
        /// </summary>
        private Entity CreateGem(Entity spawner, EntityColor color, IntVector2 pos) {
            var gem = _pool.CreateEntity(false);
            gem.position = gem.move.target = pos;
            gem.type = "Gem";
            gem.definition = "o";
            gem.color = color;
            gem.layer = Layer.Item;
            gem.trickling = true;
            gem.spawnedBy = spawner.spawning.id;
            return gem;
        }

        /// <summary>
        /// The overlay copies the world position and the sprite of the gem already in the cell.
        /// That cell must hold an entity with a view, or this throws a NullReferenceException.
        /// </summary>
        private GemSpriteView SpawnTutorialGemAtGridPosition(IntVector2 pos) {
            var entity = _grid.GetItem(pos);
            var worldPosition = entity.view.gameObject.transform.position;

            var gemSprite = PrefabLoader.Create(_gemAsset.asset, _boardView);
            gemSprite.SetSprite(entity);
            gemSprite.transform.position = worldPosition;

            return gemSprite;
        }

        /// <summary>
        /// The spawner index x is used as the column, so this relies on GetSpawnEntityList
        /// returning one spawner per column in ascending column order. The layout must have at
        /// least that many columns and size.y - 1 heights.
        /// </summary>
        private void FillSpawnQueueWithStartupGems() {
            var predefinedCombination = TutorialPatternModel.GetLevelLayoutForShape(TutorialPatternModel.ShapeName.Tutorial_Phase1, _config.Layout);
            var spawners = BoardAccessor.GetSpawnEntityList(_grid);
            for (var x = 0; x < spawners.Count; x++) {
                var spawnQueue = spawners[x].spawning;
                // Clearing the queue first ensures that only the layout gems spawn in this column.
                spawnQueue.queue.Clear();
                // Heights 0 to size.y - 2 are queued from the bottom up. For size.y = 9, eight
                // gems per column are taken from layout heights 0 to 7.
                for (var y = 0; y < _grid.size.y - 1; y++) {
                    var gem = CreateGem(spawners[x], predefinedCombination[x, y], new IntVector2(x, y));
                    spawnQueue.queue.Add(gem);
                }
            }
        }

        /// <summary>
        /// Converts each touch from screen space to board-local space and rounds it to integer cell
        /// coordinates; for example, local (1.4, 2.6) becomes (1, 3). The list is only read here.
        /// </summary>
        private bool HasTouchedTutorialGems(ref List<IntVector2> tutorialGemPositions) {
            for (var i = 0; i < TouchInput.touches.Count; i++) {
                var touchItem = TouchInput.touches[i];
                var screenToWorldPoint = _boardView.boardCamera.ScreenToWorldPoint(touchItem.position);
                var boardCoordinate = _boardView.transform.InverseTransformPoint(screenToWorldPoint);

                // Only touches in the Began phase count, so a finger already resting on the board
                // does not complete a step.
                if (touchItem.phase == TouchPhase.Began) {
                    var posConvertedToIntVector2 = new IntVector2(Mathf.RoundToInt(boardCoordinate.x), Mathf.RoundToInt(boardCoordinate.y));

                    for (var j = 0; j < tutorialGemPositions.Count; j++) {
                        if (tutorialGemPositions[j] == posConvertedToIntVector2) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
