/*
 * Highlights one randomly chosen group of matching gems after the board has been left alone for
 * three seconds. Every board or game event handled here calls ResetHints, which destroys the
 * current highlight views and restarts the timer, so a hint only appears after a quiet period.
 * When a gem group list arrives, a highlight is spawned for each item of one random group. This
 * happens only if the round is playing, no hint is shown yet and the interval has passed. A flag
 * then blocks further hints until the next reset.
 */
using System;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects
{
    using System.Collections.Generic;
    using UnityEngine;

    /**
     * Shows always an a group of similar gems which are available on the board
     */
    public class ShowAvailableGemSetEffect : Feature
    {
        private readonly AssetProxy<ShowAvailableGemSetView> _gemHightlighterPrefab =
            PrefabLoader.LoadLater<ShowAvailableGemSetView>("ShowAvailableGemSet");

        /// <summary>
        /// Keyed by the highlight view's instance ID and holding its GameObject, so DestroyAllHints
        /// can destroy each one and then clear the map.
        /// </summary>
        private readonly Dictionary<int, GameObject> _gemHighlightList = new Dictionary<int, GameObject>();

        private const float HintTimerInterval = 3.0f;
        private float _lastResetTime;

        /// <summary>
        /// Set once a hint has been attempted, so later group lists add no highlights on top until
        /// a reset clears it.
        /// </summary>
        private bool _isHintAvailable;
        private bool _gameHasFinished;

        [Inject] private Round _round;
        [Inject] private GemSystem _gemSystem;
        [Inject] private BoardView _boardView;

        public void LevelInitialized()
        {
            ResetHints();
            _gameHasFinished = false;
        }

        public void OnEntitiesSettled()
        {
            ResetHints();
        }

        /// <summary>
        /// Resets before setting the finished flag, so any visible hint is removed as the game
        /// ends. Only LevelInitialized clears the flag again.
        /// </summary>
        public void OnGameHasFinished()
        {
            ResetHints();
            _gameHasFinished = true;
        }

        public void OnProcessValidGemGroup(Entity item, GemGroup group, HashSet<Entity> additionalGems)
        {
            ResetHints();
        }

        public void OnDiamondSpawned(SpawnDiamondsSystem.DiamondTypes type, Entity diamondEntity)
        {
            ResetHints();
        }

        public void OnAlteredGemGroup(GemGroup previous, GemGroup current)
        {
            ResetHints();
        }

        public void OnRemovedGemGroup(GemGroup group)
        {
            ResetHints();
        }

        /**
         * The entry point -> GemGroupSeeker finished its (re)calculation.
         * Shows 1 random GemGroup highlighting group items.
         */
        public void OnProcessGemGroupList(List<GemGroup> listGroups)
        {
            // Example of the timer: after a reset at time 10.0, a list handled at 12.9 does
            // nothing. The first list at 13.0 or later shows the hint, as long as it is not empty
            // and the round is playing.
            if (_gameHasFinished)
            {
                // If the game is already over or will end, doesn't make sense of showing any hints.
                return;
            }

            // Show a hint if groups are available and the hint timer has elapsed
            if (listGroups.Count > 0 && _round.playing && !_isHintAvailable &&
                Engine.time - _lastResetTime >= HintTimerInterval)
            {
                // Choose 1 group
                var randomGemGroup = listGroups.Random();
                if (randomGemGroup != null)
                {
                    for (var i = 0; i < randomGemGroup.Size(); i++)
                    {
                        var hint = SpawnHint(randomGemGroup.Items[i]);
                        _gemHighlightList[hint.GetInstanceID()] = hint.gameObject;
                    }
                }

                // The flag is set even when Random returned null, so no hint appears until the
                // next reset event restarts the timer.
                _isHintAvailable = true;
            }
        }

        private void ResetHints()
        {
            DestroyAllHints();
            _lastResetTime = Engine.time;
            _isHintAvailable = false;
        }

        private ShowAvailableGemSetView SpawnHint(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity", "No entity defined.");
            }

            // Each call creates a new highlight under the board view at the gem's position. These
            // views are not pooled; DestroyAllHints destroys them.
            return Obj.Create<ShowAvailableGemSetView>(_gemHightlighterPrefab.asset, _boardView, entity.position,
                default(Quaternion));
        }

        private void DestroyAllHints()
        {
            foreach (var item in _gemHighlightList)
            {
                Object.Destroy(item.Value);
            }

            _gemHighlightList.Clear();
        }
    }
}
