/*
 * Runs a four-step cycling board effect when its boosted gem group dissolves. Each activation
 * reads _stateCounter. Steps 0 to 2 reset the board to a fixed template, chosen by layout and
 * step, and replay a staggered fly-out-and-back animation. Step 3 blows up every gem instead. Each
 * step then awards its fixed score, fills the diamond bar by half and advances the counter,
 * wrapping from 3 back to 0. Game and input stay frozen from the start of the effect until scoring
 * is done. Once the counter is past 0, a group can dissolve the boost even where the base rule
 * refuses, provided no diamond is active and the group holds no spawned boost.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.FlowerCube {
    public class FlowerCubeBoost : Boost {
        /// <summary>
        /// Fraction handed to UpdateDiamondBarByPercentage after every activation, whatever the
        /// step.
        /// </summary>
        private const float DiamondBarUpdatePercentage = 0.5f;
        /// <summary>
        /// Base timing unit of LetGemsFly: each move leg lasts half of it (0.025 s), and it also
        /// scales the per-gem stagger delay.
        /// </summary>
        private const float AnimationSpeed = 0.05f;
        /// <summary>
        /// Overshoot given to the InBack and OutBack eases of both legs.
        /// </summary>
        private const float AnimationEaseValue = 2f;
        /// <summary>
        /// Scale the gems shrink to at the far end of their flight before growing back to 1.
        /// </summary>
        private const float AnimationScalingFactor = 0.6f;

        [Inject] private LevelConfigModel _levelConfigModel;
        [Inject] private InitLevel _initLevel;
        [Inject] private MoveSystem _moveSystem;
        [Inject] private Events _events;
        [Inject] private ViewFactory _viewFactory;
        [Inject] private ActiveDiamondSystem _diamondSystem;

        private IScoreCalculator _calculator;
        /// <summary>
        /// Current step, 0 to 3. CanDissolveBoostedGemGroup and ExecuteEffect both read it, and it
        /// is advanced only at the end of ExecuteEffect.
        /// </summary>
        private int _stateCounter;
        /// <summary>
        /// Holds 0 to width*height-1. After shuffling, each animated gem takes one entry as its own
        /// delay rank, so no two gems share a delay.
        /// </summary>
        private List<int> _gemIndexlist;

        #region Subsystem Config

        public override BoostType Type {
            get { return BoostType.SuperCubeFlower(); }
        }

        public override bool IsActionBlocker {
            get { return true; }
        }

        public override string PrefabKey {
            get { return "FlowerCubeBoostIcon"; }
        }

        protected override float AdditionTimeOnActivation {
            get { return 0.5f; }
        }

        /// <summary>
        /// Builds the rank list once from the grid size; a 7 by 8 grid, for example, gives the
        /// values 0 to 55.
        /// </summary>
        protected override void InitializeSubsystem() {
            base.InitializeSubsystem();
            var maxGridSize = Grid.size.x * Grid.size.y;
            _gemIndexlist = new List<int>(maxGridSize);
            for (var i = 0; i < maxGridSize; i++) {
                _gemIndexlist.Add(i);
            }
        }

        #endregion

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the extra case needs all three conditions:
        /// step above 0, no spawned boost in the group and no active diamond. Otherwise the base
        /// rule alone decides.
        /// </summary>
        protected override bool CanDissolveBoostedGemGroup(GemGroup group) {
            var noDiamondActive = !_diamondSystem.IsAnyDiamondActive();
            return base.CanDissolveBoostedGemGroup(group) ||
                   _stateCounter > 0 && !BoostSystem.HasAnySpawnedBoost(group) && noDiamondActive;
        }

        /// <summary>
        /// Returns an empty set at once and starts the effect as a coroutine, so the effect's board
        /// changes happen after this method has returned.
        /// </summary>
        protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems) {
            additionalGems = new HashSet<Entity>();
            ExecuteEffect().RunCoroutine();
        }

        /// <summary>
        /// The template is fetched with the step before the increment. For step 3 it is fetched but
        /// not used, since that branch clears the board instead.
        /// </summary>
        private IEnumerator ExecuteEffect() {
            var template = _levelConfigModel.Layout == LayoutSize.NineByTen
                ? GetNineByTenTemplate(_stateCounter)
                : GetSevenByEightTemplate(_stateCounter);

            _events.FreezeGame(true);
            _events.FreezeInput(true);
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.BoostSuperCubeDissolve);
            BoostSystem.RemoveAllSpawnedBoosts();
            // For steps 0 to 2 the coroutine waits for the whole animation, so scoring and
            // unfreezing come after it ends.
            if (_stateCounter < 3) {
                BoardManager.ResetBoard(Grid, _initLevel, _moveSystem, _viewFactory);
                BoardManager.AssignTemplateToBoard(template, Grid);
                yield return LetGemsFly();
            }
            else {
                var gems = BoardAccessor.GetAllGems(Grid);
                GemGroupController.RemoveGemsFromBoard(gems.ToArray(), GemDestroyEffectType.BombExplosion);
            }

            // Scored with the step before the increment: 0 gives nothing, 1 gives 19230, 2 gives
            // 21500 and 3 gives 25300.
            Scoring.UpdateScore(GetScoreByState(_stateCounter));
            _events.UpdateDiamondBarByPercentage(DiamondBarUpdatePercentage);
            // Wraps after four activations. Step 3 becomes 4, which resets to 0, so the next
            // activation starts the cycle again with the default template.
            _stateCounter++;
            if (_stateCounter > 3) {
                _stateCounter = 0;
            }

            _events.FreezeGame(false);
            _events.FreezeInput(false);
        }

        /// <summary>
        /// Builds one parent sequence by joining one child sequence per gem, so all gems animate in
        /// parallel, each offset by its own delay. The coroutine ends when the whole parent
        /// completes. Expects every visited cell to hold a gem with a view.
        /// </summary>
        private IEnumerator LetGemsFly() {
            _gemIndexlist.Shuffle();
            var counter = 0;
            var sequence = DOTween.Sequence();
            for (var i = 0; i < Grid.size.x; i++) {
                // Stops one short of the last row, so gems at row index size.y - 1 are not
                // animated. This also keeps the counter below the rank list's length.
                for (var j = 0; j < Grid.size.y - 1; j++) {
                    var gem = Grid.items[i, j];
                    // Random.Range with ints excludes the upper bound, so the target has x from 2
                    // to 4 and y from 3 to 4.
                    var randomDisplacement = new IntVector2(
                        2 + UnityEngine.Random.Range(0, 3),
                        3 + UnityEngine.Random.Range(0, 2));
                    // For example, rank 40 gives 0.05 * 40 / 100 = 0.02 s. The same delay is
                    // waited before the outward leg and again before the return leg.
                    var staggerDelay = AnimationSpeed * _gemIndexlist[counter] / 100;
                    // The outward leg moves the gem to that absolute local point while shrinking
                    // it. The return leg moves it to (i, j) and restores scale 1, so each gem ends
                    // on its own cell's local position.
                    var seq = DOTween.Sequence()
                        .AppendInterval(staggerDelay)
                        .Append(gem.view.transform.DOLocalMove(
                                new Vector3(randomDisplacement.x, randomDisplacement.y),
                                AnimationSpeed / 2)
                            .SetEase(Ease.InBack, AnimationEaseValue))
                        .Join(gem.view.transform.DOScale(Vector3.one * AnimationScalingFactor,
                                AnimationSpeed / 2)
                            .SetEase(Ease.InBack, AnimationEaseValue))
                        .AppendInterval(staggerDelay)
                        .Append(gem.view.transform.DOLocalMove(new Vector3(i, j),
                                AnimationSpeed / 2)
                            .SetEase(Ease.OutBack, AnimationEaseValue))
                        .Join(gem.view.transform.DOScale(Vector3.one, AnimationSpeed / 2)
                            .SetEase(Ease.OutBack, AnimationEaseValue));
                    // Join starts every child at the same time in the parent, rather than one
                    // after another as Append would.
                    sequence.Join(seq);
                    counter++;
                }
            }

            yield return sequence.WaitForCompletion();
        }

        /// <summary>
        /// Keyed by the step before it is advanced; step 0 and any other value yield 0.
        /// </summary>
        private static int GetScoreByState(int state) {
            switch (state) {
                case 3:
                    return 25300;
                case 2:
                    return 21500;
                case 1:
                    return 19230;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns an [8,7] array for the seven-by-eight layout. Steps 2 and 1 have their own
        /// patterns, and every other step, including 0 and 3, gets the default one.
        /// </summary>
        private static int[,] GetSevenByEightTemplate(int index) {
            switch (index) {
                case 2:
                    return new[,] {
                        {3, 3, 3, 1, 3, 3, 3},
                        {3, 3, 1, 1, 1, 3, 3},
                        {3, 1, 1, 4, 1, 1, 3},
                        {1, 1, 4, 4, 4, 1, 1},
                        {3, 1, 1, 4, 1, 1, 3},
                        {3, 3, 1, 1, 1, 3, 3},
                        {3, 3, 2, 2, 2, 3, 3},
                        {3, 3, 3, 2, 3, 3, 3}
                    };
                case 1:
                    return new[,] {
                        {3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 1, 3, 3, 3},
                        {3, 3, 1, 1, 1, 3, 3},
                        {3, 1, 1, 4, 1, 1, 3},
                        {3, 3, 1, 1, 1, 3, 3},
                        {3, 3, 3, 1, 3, 3, 3},
                        {3, 3, 2, 2, 3, 3, 3},
                        {3, 3, 3, 2, 3, 3, 3}
                    };
                default:
                    return new[,] {
                        {3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 1, 3, 3, 3},
                        {3, 3, 1, 4, 1, 3, 3},
                        {3, 3, 3, 1, 3, 3, 3},
                        {3, 3, 2, 2, 3, 3, 3},
                        {3, 3, 3, 2, 3, 3, 3}
                    };
            }
        }

        /// <summary>
        /// Same selection as the seven-by-eight case, but returns [9,10] arrays for the nine-by-ten
        /// layout.
        /// </summary>
        private static int[,] GetNineByTenTemplate(int index) {
            switch (index) {
                case 2:
                    return new[,] {
                        {3, 3, 3, 3, 3, 1, 3, 3, 3, 3},
                        {3, 3, 3, 3, 1, 1, 1, 3, 3, 3},
                        {3, 3, 3, 1, 1, 4, 1, 1, 3, 3},
                        {3, 3, 1, 1, 4, 4, 4, 1, 1, 3},
                        {3, 3, 3, 1, 1, 4, 1, 1, 3, 3},
                        {3, 3, 3, 3, 1, 1, 1, 3, 3, 3},
                        {3, 3, 3, 2, 2, 2, 2, 2, 3, 3},
                        {3, 3, 3, 3, 2, 2, 2, 3, 3, 3},
                        {3, 3, 3, 3, 3, 2, 3, 3, 3, 3}
                    };
                case 1:
                    return new[,] {
                        {3, 3, 3, 3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 1, 3, 3, 3, 3},
                        {3, 3, 3, 3, 1, 1, 1, 3, 3, 3},
                        {3, 3, 3, 1, 1, 4, 1, 1, 3, 3},
                        {3, 3, 3, 3, 1, 1, 1, 3, 3, 3},
                        {3, 3, 3, 3, 3, 1, 3, 3, 3, 3},
                        {3, 3, 3, 3, 2, 2, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 2, 3, 3, 3, 3}
                    };
                default:
                    return new[,] {
                        {3, 3, 3, 3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 3, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 1, 3, 3, 3, 3},
                        {3, 3, 3, 3, 1, 4, 1, 3, 3, 3},
                        {3, 3, 3, 3, 3, 1, 3, 3, 3, 3},
                        {3, 3, 3, 3, 2, 2, 3, 3, 3, 3},
                        {3, 3, 3, 3, 3, 2, 3, 3, 3, 3}
                    };
            }
        }
    }
}
