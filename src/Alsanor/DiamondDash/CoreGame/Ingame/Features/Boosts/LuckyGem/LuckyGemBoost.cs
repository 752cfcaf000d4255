/*
 * Turns the lucky boost's dissolve into a full-board refill. It preloads every spawner's queue
 * with a random lucky pattern for the current layout, then blows up all gems on the board.
 * Afterwards it reports the use to LuckyBoostSystem, shakes the board and scores per removed gem.
 * The boost registers with BoostSystem only on levels where LuckyBoostSystem reports it available.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Lucky;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.LuckyGem {
    public class LuckyGemBoost : Boost {
        [Inject] private LevelConfigModel _config;
        [Inject] private LuckyBoostSystem _luckySystem;
        [Inject] private Events _events;
        [Inject] protected Pool _pool;

        public override bool IsIntroducedByBoostSpawnIcon => false;

        public override bool IsActionBlocker {
            get { return true; }
        }

        public override BoostType Type => BoostType.Lucky();

        public override string PrefabKey {
            get { return "LuckyGemBoostIcon"; }
        }

        public override string BoostHighlighterPrefabKey {
            get { return "LuckyGemHighlight"; }
        }

        /// <summary>
        /// InitializeSubsystem runs whether or not the boost was registered.
        /// </summary>
        public override void OnLevelInitialized() {
            if (_luckySystem.IsAvailable) {
                BoostSystem.RegisterBoost(this);
            }

            InitializeSubsystem();
        }

        protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems) {
            var shape = LuckyPatternModel.GetRandomLevelLayoutAsColors(_config.Layout);
            // The queues are filled before the gems are removed, so they already hold the pattern
            // when the board empties. The per-column diamond count is also taken while the
            // diamonds are still in place.
            FillSpawnQueueWithShape(shape);

            var gems = BoardAccessor.GetAllGems(Grid);
            GemGroupController.RemoveGemsFromBoard(gems.ToArray(), GemDestroyEffectType.BombExplosion);

            _luckySystem.LuckyGemUsed();
            _events.ShakeBoard(DdConfiguration.InGame.LuckyBoost.BorderShakeDuration);
            Scoring.UpdateScore(gems.Count, Calculator);
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.LuckyGemDissolved);

            additionalGems = new HashSet<Entity>();
        }

        /// <summary>
        /// Spawner i is treated as column i, and shape is read as [column, row]. A column with k
        /// diamonds skips rows 0 to k-1, and every column stops at row size.y - 2. For example,
        /// with size.y 9 and one diamond, rows 1 to 7 are queued, seven gems. With ignoreDiamonds
        /// true every column starts at row 0.
        /// </summary>
        private void FillSpawnQueueWithShape(EntityColor[,] shape, bool ignoreDiamonds = false) {
            var availableDiamondsPerColumn = new int[Grid.size.x];
            if (!ignoreDiamonds) {
                var diamonds = BoardAccessor.GetAvailableDiamondEntities(Grid);
                for (var i = 0; i < diamonds.Count; i++) {
                    availableDiamondsPerColumn[diamonds[i].gridPosition.x]++;
                }
            }

            var spawnEntityList = BoardAccessor.GetSpawnEntityList(Grid);
            for (var i = 0; i < spawnEntityList.Count; i++) {
                var spawningComponent = spawnEntityList[i].spawning;
                // Clearing first replaces whatever the spawner had queued.
                spawningComponent.queue.Clear();

                var gridColumnOffset = availableDiamondsPerColumn[i];
                for (var j = gridColumnOffset; j < Grid.size.y - 1; j++) {
                    var gem = CreateGem(spawnEntityList[i], shape[i, j], new IntVector2(i, j));
                    spawningComponent.queue.Add(gem);
                }
            }
        }

        private Entity CreateGem(Entity spawner, EntityColor color, IntVector2 pos) {
            // The new gem starts on its target cell with movement switched off and is tagged with
            // the spawner's id.
            var gem = _pool.CreateEntity();
            gem.position = gem.move.target = pos;
            gem.type = "Gem";
            gem.definition = "o";
            gem.color = color;
            gem.layer = Layer.Item;
            gem.trickling = true;
            gem.move.active = false;
            gem.spawnedBy = spawner.spawning.id;
            return gem;
        }
    }
}
