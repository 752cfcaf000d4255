/*
 * Plays the magic diamond while the game is frozen. It first sweeps down the diamond's column,
 * hitting each gem in turn, and adds side columns for a larger impact radius. It then shakes the
 * board, sets off an explosion at the bottom of the column and sweeps outward along row 0. Every
 * entity it hits is recorded in _dissolvedEntities, whose count feeds the score and the
 * dissolved-gems event at the end. ExecuteAsync stores the per-run inputs in fields before the
 * helpers read them, so two overlapping runs would share these fields and the list.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.Foundation;
using UnityEngine;
using static Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds.SpawnDiamondsSystem;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Magic
{
    public class MagicDiamondEffectController : Controller
    {
        [Inject] private Events _events;
        [Inject] private PuzzleCore.Grid _grid;
        [Inject] private ScoreSystem _scoreSystem;
        [Inject] private BoardView _board;
        [Inject] private HitEntity _hitEntity;
        [Inject] private BoostController _boostController;
        [Inject] private LevelConfigModel _config;

        /// <summary>
        /// Holds every entity hit during one run; its Count is what gets scored.
        /// </summary>
        private readonly List<Entity> _dissolvedEntities = new List<Entity>();
        private GemGroup _foundGemGroup;
        private HashSet<Entity> _additionalGems;

        private IScoreCalculator _calculator;
        private AssetProxy<GameObject> _meteorVertical;
        private AssetProxy<GameObject> _explosion;
        private DiamondTypes _diamondType;

        public IEnumerator ExecuteAsync(DiamondTypes diamondType, Entity diamond, IScoreCalculator calculator, AssetProxy<GameObject> meteorVertical, AssetProxy<GameObject> expl)
        {
            _diamondType = diamondType;
            _calculator = calculator;
            _meteorVertical = meteorVertical;
            _explosion = expl;

            // The list is cleared at the start of a run, so it keeps the last run's hits until the
            // next run begins.
            _dissolvedEntities.Clear();
            // The game stays frozen until both sweeps have finished.
            _events.FreezeGame(true);

            var diamondPos = diamond.gridPosition;
            // The meteor starts above the screen: viewport y 1.5 lies half a screen height above
            // the top edge, converted into the diamond view's local space. Its x is the diamond's
            // column.
            var vertMeteorStartPos = new Vector3(diamondPos.x, diamond.view.transform.InverseTransformPoint(Camera.main.ViewportToWorldPoint(new Vector3(1f, 1.5f))).y);
            // Row 0 at the diamond's column is where the vertical sweep ends and the horizontal
            // sweep starts.
            var vertMeteorEndPos = new Vector3(diamondPos.x, 0f);
            var stepDuration = DdConfiguration.InGame.MagicFireDiamondStepDuration;

            var itemsAtColumn = BoardAccessor.GetItemsAtColumn(_grid, diamondPos);
            // For radius r the loop covers offsets 1 to r−1 on each side. For example, radius 3 at
            // column 4 adds columns 3, 5, 2 and 6; columns off the grid are skipped.
            if (diamond.magicDiamond.ImpactRadius > 1)
            {
                List<Entity> items = null;
                for (var i = 1; i < diamond.magicDiamond.ImpactRadius; i++)
                {
                    var columnLeft = diamondPos.x - i;
                    var columnRight = diamondPos.x + i;

                    if (columnLeft >= 0)
                    {
                        items = BoardAccessor.GetItemsAtColumn(_grid, new IntVector2(columnLeft, diamondPos.y));
                        // Side columns are started with RunCoroutine and not waited on, so they
                        // run alongside the centre column.
                        StartVerticalMeteor(diamond, items, vertMeteorStartPos, vertMeteorEndPos,
                            stepDuration, false).RunCoroutine();
                    }

                    if (columnRight < _grid.size.x)
                    {
                        items = BoardAccessor.GetItemsAtColumn(_grid, new IntVector2(columnRight, diamondPos.y));
                        StartVerticalMeteor(diamond, items, vertMeteorStartPos, vertMeteorEndPos,
                            stepDuration, false).RunCoroutine();
                    }
                }
            }

            // Only the centre column shows the meteor visuals, and it is waited on before the
            // board shakes.
            yield return StartVerticalMeteor(diamond, itemsAtColumn, vertMeteorStartPos, vertMeteorEndPos, stepDuration - 0.008f, true);

            _events.ShakeBoard(0.4f);

            // The explosion object is kept until the horizontal sweep ends, then destroyed.
            var explosion = StartExplosionAtMeteorEnd(vertMeteorEndPos);

            yield return StartHorizontalMeteors(diamond, vertMeteorEndPos, stepDuration);

            _events.FreezeGame(false);

            Object.Destroy(explosion);
            // The score is based on how many entries the list holds.
            _scoreSystem.UpdateScore(_dissolvedEntities.Count, _calculator);
            _events.DiamondDissolvedGems(DiamondTypes.MagicDiamond, _dissolvedEntities.Count);
        }

        private IEnumerator StartVerticalMeteor(Entity diamond, List<Entity> items, Vector3 startPos, Vector3 endPos, float durationPerStep, bool displayFire)
        {
            // The two sounds are scheduled 0.1 s and 0.2 s after each call, side columns included.
            DOTween.Sequence().AppendInterval(0.1f)
                .AppendCallback(() => AudioManager.PlayOneShot(AudioManager.AvailableSounds.SpecialEventActivated))
                .AppendInterval(0.1f).AppendCallback(
                    () => AudioManager.PlayOneShot(AudioManager.AvailableSounds.FireballSpawn));
            
            if (displayFire)
            {
                // The first meteor's sequence turns the overlay off again at 0.4 s.
                _events.EnableFadedOutBackgroundOverlay(true);
                
                var meteor1 = PrefabLoader.CreateGameObject(_meteorVertical, _board, startPos, default(Quaternion));
                // Each meteor falls for 0.4 s and turns 90 degrees at that moment. It then flies
                // sideways for 0.8 s to twice the grid width past the diamond's column and is
                // destroyed; meteor1 goes left and meteor2 goes right.
                DOTween.Sequence()
                    .Append(meteor1.transform.DOLocalMove(endPos, 0.4f))
                    .Append(meteor1.transform.DOLocalMove(
                        new Vector3(diamond.gridPosition.x - _grid.size.x * 2f, endPos.y), 0.8f))
                    .Insert(0.4f, meteor1.transform.DORotateQuaternion(Quaternion.Euler(new Vector3(0f, 0f, -90f)), 0.05f))
                    .InsertCallback(0.4f, () => _events.EnableFadedOutBackgroundOverlay(false))
                    .OnComplete(() => Object.Destroy(meteor1));

                var meteor2 = PrefabLoader.CreateGameObject(_meteorVertical, _board);
                meteor2.transform.localPosition = startPos;
                DOTween.Sequence()
                    .Append(meteor2.transform.DOLocalMove(endPos, 0.4f))
                    .Append(meteor2.transform.DOLocalMove(
                        new Vector3(diamond.gridPosition.x + _grid.size.x * 2f, endPos.y), 0.8f))
                    .Insert(0.4f, meteor2.transform.DORotateQuaternion(Quaternion.Euler(new Vector3(0f, 0f, 90f)), 0.05f))
                    .OnComplete(() => Object.Destroy(meteor2));
            }

            // Hits are spread over 0.4 s: with 5 items the wait is 0.1 s across four gaps. With
            // one item the division gives infinity, but that value is never used, because no wait
            // follows the last item.
            var delay = 0.4f / (items.Count - 1);

            for (var i = 0; i < items.Count; i++)
            {
                var gem = items[i];
                if (gem != null)
                {
                    //Do not execute other diamonds
                    if (IsDiamondEntity(gem) && gem != diamond)
                    {
                        // Skipped diamonds add no wait, and neither do null slots.
                        continue;
                    }

                    // The diamond itself is not skipped, so it is hit and counted within its own
                    // column.
                    HitGem(gem);
                    _dissolvedEntities.Add(gem);

                    if (i < items.Count - 1)
                    {
                        yield return new WaitForSeconds(delay);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the magic-boost flag reported by TriggerBoostOfGem. When that call returns
        /// false, the gem takes a one-point hit through HitPosition instead.
        /// </summary>
        private bool HitGem(Entity gem)
        {
            var gemIsMagicBoost = false;
            if (!_boostController.TriggerBoostOfGem(gem, out gemIsMagicBoost))
            {
                _hitEntity.HitPosition(gem, 1);
            }
            return gemIsMagicBoost;
        }

        private GameObject StartExplosionAtMeteorEnd(Vector3 endPos)
        {
            var explosion = PrefabLoader.CreateGameObject(_explosion, _board);
            explosion.transform.localPosition = endPos;
            var ddexplosion = explosion.GetComponent<DDExplosionView>();
            if (ddexplosion != null)
            {
                ddexplosion.Play();
            }
            else
            {
                // Throws when the explosion prefab has no DDExplosionView.
                throw new MissingComponentException("DDExplosion is missing a component of type DDExplosionView!");
            }

            return explosion;
        }

        /// <summary>
        /// Walks outward along row 0, one shift per wait: at shift s it hits columns x−s and x+s,
        /// and it ends early when a hit reports a magic boost. For example, with width 7 and x 2,
        /// shifts 1 to 4 cover columns 1 and 3, then 0 and 4, then 5, then 6; at shift 5 both sides
        /// are off the grid and the walk stops.
        /// </summary>
        private IEnumerator StartHorizontalMeteors(Entity diamond, Vector3 startPos, float duration)
        {
            var diamondPos = diamond.gridPosition;

            var rowShift = 1;

            var currentPos = new IntVector2(diamondPos.x, 0);

            while (true)
            {
                var leftPadding = new IntVector2(currentPos.x - rowShift, currentPos.y);
                // The left side is checked first, so a magic boost on the left stops the sweep
                // before the right side of that shift is hit.
                if (leftPadding.x >= 0 && DissolveItem(leftPadding))
                {
                    break;
                }

                var rightPadding = new IntVector2(currentPos.x + rowShift, currentPos.y);
                if (rowShift > 0 && rightPadding.x < _grid.size.x && DissolveItem(rightPadding))
                {
                    break;
                }

                // Ends only once both sides are off the grid; while just one side is off, the
                // sweep continues on the other.
                if (leftPadding.x < 0 && rightPadding.x >= _grid.size.x)
                {
                    break;
                }

                // duration is the configured step time passed in from ExecuteAsync.
                yield return new WaitForSeconds(duration); //wait between rows

                rowShift++;
            }
        }

        private bool DissolveItem(IntVector2 position)
        {
            // Empty cells and diamonds return false and are neither hit nor recorded.
            var item = _grid.GetItem(position);
            if (item != null && !IsDiamondEntity(item))
            {
                _dissolvedEntities.Add(item);
                return HitGem(item);
            }

            return false;
        }
    }
}
