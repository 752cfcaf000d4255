/*
 * Creates bombs from matches and "b" items using the same radius rules, pattern table, tap preview
 * and editor brushes as the other bomb feature. Its triggers work differently. A bomb hit while a
 * match is present is pushed: it searches the whole grid for a free cell further from the match's
 * active entity, flies there with a DOTween scale-and-spin animation, and explodes on landing.
 * Other triggers explode it in place, and every Explode call removes the bomb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PuzzleCore
{
    public class PushingBomb : Feature
    {
        [Inject] private Pool pool;
        [Inject] private Grid grid;
        [Inject] private HitEntity hitEntity;
        [Inject] private Explosions explosions;
        [Inject] private ViewFactory viewFactory;
        [Inject] private Sounds sounds;
        [Inject] private BoardView boardView;

        private readonly AssetProxy<GameObject> indicateEffectPrefab =
            AssetLoader.LoadLater("FX/IndicateEffect", ignoreAssetNotFound: true);

        /// <summary>
        /// Offsets keyed by radius 1 to 5, the same as the other bomb feature: 4, 8, 20, 36 and 68
        /// cells, with the centre never included.
        /// </summary>
        private readonly Dictionary<int, IntVector2[]> bombPatterns = new Dictionary<int, IntVector2[]>
        {
            {
                1, new[]
                {
                    new IntVector2(0, -1),
                    new IntVector2(-1, 0), new IntVector2(1, 0),
                    new IntVector2(0, 1)
                }
            },
            {
                2, new[]
                {
                    new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1),
                    new IntVector2(-1, 0), new IntVector2(1, 0),
                    new IntVector2(-1, 1), new IntVector2(0, 1), new IntVector2(1, 1)
                }
            },
            {
                3, new[]
                {
                    new IntVector2(-1, -2), new IntVector2(0, -2), new IntVector2(1, -2),
                    new IntVector2(-2, -1), new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1),
                    new IntVector2(2, -1),
                    new IntVector2(-2, 0), new IntVector2(-1, 0), new IntVector2(1, 0), new IntVector2(2, 0),
                    new IntVector2(-2, 1), new IntVector2(-1, 1), new IntVector2(0, 1), new IntVector2(1, 1),
                    new IntVector2(2, 1),
                    new IntVector2(-1, 2), new IntVector2(0, 2), new IntVector2(1, 2)
                }
            },
            {
                4, new[]
                {
                    new IntVector2(-1, -3), new IntVector2(0, -3), new IntVector2(1, -3),
                    new IntVector2(-2, -2), new IntVector2(-1, -2), new IntVector2(0, -2), new IntVector2(1, -2),
                    new IntVector2(2, -2),
                    new IntVector2(-3, -1), new IntVector2(-2, -1), new IntVector2(-1, -1), new IntVector2(0, -1),
                    new IntVector2(1, -1), new IntVector2(2, -1), new IntVector2(3, -1),
                    new IntVector2(-3, 0), new IntVector2(-2, 0), new IntVector2(-1, 0), new IntVector2(1, 0),
                    new IntVector2(2, 0), new IntVector2(3, 0),
                    new IntVector2(-3, 1), new IntVector2(-2, 1), new IntVector2(-1, 1), new IntVector2(0, 1),
                    new IntVector2(1, 1), new IntVector2(2, 1), new IntVector2(3, 1),
                    new IntVector2(-2, 2), new IntVector2(-1, 2), new IntVector2(0, 2), new IntVector2(1, 2),
                    new IntVector2(2, 2),
                    new IntVector2(-1, 3), new IntVector2(0, 3), new IntVector2(1, 3)
                }
            },
            {
                5, new[]
                {
                    new IntVector2(-2, -4), new IntVector2(-1, -4), new IntVector2(0, -4), new IntVector2(1, -4),
                    new IntVector2(2, -4),
                    new IntVector2(-3, -3), new IntVector2(-2, -3), new IntVector2(-1, -3), new IntVector2(0, -3),
                    new IntVector2(1, -3), new IntVector2(2, -3), new IntVector2(3, -3),
                    new IntVector2(-4, -2), new IntVector2(-3, -2), new IntVector2(-2, -2), new IntVector2(-1, -2),
                    new IntVector2(0, -2), new IntVector2(1, -2), new IntVector2(2, -2), new IntVector2(3, -2),
                    new IntVector2(4, -2),
                    new IntVector2(-4, -1), new IntVector2(-3, -1), new IntVector2(-2, -1), new IntVector2(-1, -1),
                    new IntVector2(0, -1), new IntVector2(1, -1), new IntVector2(2, -1), new IntVector2(3, -1),
                    new IntVector2(4, -1),
                    new IntVector2(-4, 0), new IntVector2(-3, 0), new IntVector2(-2, 0), new IntVector2(-1, 0),
                    new IntVector2(1, 0), new IntVector2(2, 0), new IntVector2(3, 0), new IntVector2(4, 0),
                    new IntVector2(-4, 1), new IntVector2(-3, 1), new IntVector2(-2, 1), new IntVector2(-1, 1),
                    new IntVector2(0, 1), new IntVector2(1, 1), new IntVector2(2, 1), new IntVector2(3, 1),
                    new IntVector2(4, 1),
                    new IntVector2(-4, 2), new IntVector2(-3, 2), new IntVector2(-2, 2), new IntVector2(-1, 2),
                    new IntVector2(0, 2), new IntVector2(1, 2), new IntVector2(2, 2), new IntVector2(3, 2),
                    new IntVector2(4, 2),
                    new IntVector2(-3, 3), new IntVector2(-2, 3), new IntVector2(-1, 3), new IntVector2(0, 3),
                    new IntVector2(1, 3), new IntVector2(2, 3), new IntVector2(3, 3),
                    new IntVector2(-2, 4), new IntVector2(-1, 4), new IntVector2(0, 4), new IntVector2(1, 4),
                    new IntVector2(2, 4)
                }
            },
        };

        /// <summary>
        /// Flight time in seconds. Each half of the flight animation takes half of it, and the
        /// landing explosion fires at the full duration.
        /// </summary>
        private const float pushDuration = 0.75f;
        private const float maxScale = 2.5f;

        public PushingBomb()
        {
        }

        /// <summary>
        /// Level items defined as "b" become bombs whose radius comes from ParseConfiguration(0,
        /// false).
        /// </summary>
        public void OnInitItem(Entity e)
        {
            if (e.definition == "b")
            {
                Init(e.ParseConfiguration(0, false), e);
            }
        }

        /// <summary>
        /// Returns true only when a bomb was created at the match's active entity. A block match
        /// with total line length under 5 always gives radius 2.
        /// </summary>
        public bool OnProcessMatch(Match match)
        {
            if (match.blockCount > 0 && match.totalLineLength < 5)
            {
                Create(match.activeEntity.gridPosition, 2);
                return true;
            }
            else if (match.entitiesInLines >= 4)
            {
                // Four entities give radius 1, five give 3, six give 4, and seven or more give 5,
                // capped by the pattern count.
                int radius = match.entitiesInLines == 4 ? 1 : Math.Min(bombPatterns.Count, match.entitiesInLines - 2);
                Create(match.activeEntity.gridPosition, radius);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places the bomb at rest at pos, because move.target and position are the same cell. It
        /// registers the bomb as the grid item and fills its bomb settings before the view is made.
        /// </summary>
        public Entity Create(IntVector2 pos, int radius)
        {
            var e = pool.CreateEntity();
            e.layer = Layer.Item;
            e.move.target = pos;
            e.position = pos;
            grid.SetItem(pos, e);

            Init(radius, e);

            viewFactory.Create(e);
            return e;
        }

        private void Init(int radius, Entity e)
        {
            e.type = "Bomb";
            e.prefab = "Bomb" + radius;
            e.swappable = true;
            e.trickling = true;
            e.triggerBySwapping = true;
            e.triggerByDoubleTapping = true;
            e.triggerByHitting = true;
            e.destroyOnZeroHitpoints = false;
            e.bomb.radius = radius;
        }

        /// <summary>
        /// Returns true when the subject has a non-zero radius and was handled here; otherwise
        /// returns false.
        /// </summary>
        public bool OnTrigger(Entity subject, TriggerType type, Match match)
        {
            if (subject.bomb.radius != 0)
            {
                subject.interactable = false;
                // Trickling is turned off as soon as the bomb is triggered, before either branch
                // runs.
                subject.trickling = false;
                // Pushing needs a match, because the push direction is measured from
                // match.activeEntity. A hitpoint trigger without a match explodes in place
                // instead.
                if (type == TriggerType.Hitpoint && match != null)
                {
                    // dir points from the entity that caused the hit to this bomb, and the bomb is
                    // pushed along it.
                    var pp = match.activeEntity.position;
                    var dir = subject.position - pp;

                    // d1 is the current distance from the source, and d2 is the preferred landing
                    // distance: d1 plus the source bomb's radius.
                    var d1 = dir.magnitude;
                    var d2 = dir.magnitude + match.activeEntity.bomb.radius;

                    // best keeps its initial value when no cell scores above zero, because
                    // bestScore starts at 0 and only a strictly greater score replaces it.
                    var best = new IntVector2();
                    var bestScore = 0f;

                    // Visits every cell, column by column. Because the comparison is strict, the
                    // first cell found wins a tie.
                    for (int i = 0; i < grid.size.x; ++i)
                    for (int k = 0; k < grid.size.y; ++k)
                    {
                        IntVector2 p = new IntVector2(i, k);
                        Entity field = grid.GetField(p);
                        Entity item = grid.GetItem(p);
                        Entity cover = grid.GetCover(p);

                        // A landing cell needs three things: no blocking field, no item or an item
                        // flagged possibleSpawnPosition, and no blocking cover.
                        if (field == null || !field.blocking)
                        {
                            if (item == null || item.possibleSpawnPosition)
                            {
                                if (cover == null || !cover.blocking)
                                {
                                    // Also rules out any cell that a bomb is moving to or sits on,
                                    // since bombs at rest have move.target set to their own cell.
                                    bool hasMoveTarget = pool.entities.Any(e =>
                                        e.move.target == p && e.bomb.radius > 0);
                                    if (!hasMoveTarget)
                                    {
                                        // Vector2.Angle gives 0 to 180 degrees between the push
                                        // direction and the line from the source to the candidate
                                        // cell.
                                        var angle = Vector2.Angle(dir, p - pp);
                                        var d = Vector2.Distance(pp, p);

                                        // Only cells strictly further from the source than the
                                        // bomb's current distance can be chosen.
                                        if (d > d1)
                                        {
                                            // Each unit of distance from d2 costs 20 points, and
                                            // each degree off the push direction costs 1. Example:
                                            // a source with radius 2 at (3,3) and the bomb at
                                            // (4,3) give d1 = 1 and d2 = 3. Cell (6,3) scores 180
                                            // and cell (5,3) scores 160. Cell (6,4), at distance
                                            // about 3.16 and angle about 18.4, scores about 158.
                                            var score = -20 * Mathf.Abs(d2 - d) + (180 - angle);

                                            if (score > bestScore)
                                            {
                                                bestScore = score;
                                                best = p;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // An item already at the landing cell, such as one marked
                    // possibleSpawnPosition, takes one hit before the bomb moves there.
                    var bestItem = grid.GetItem(best);
                    if (bestItem != null)
                        hitEntity.HitPosition(bestItem, 1, null);

                    // The grid move takes the same time as the animation below, so the landing
                    // explosion happens as the move ends.
                    subject.Move(best, pushDuration, false, 0);

                    // The "Flying" sorting layer draws the bomb above the board items while it is
                    // in the air. It is set back to "Items" on landing.
                    var spriteRenderer = subject.view.GetComponent<SpriteRenderer>();
                    spriteRenderer.sortingLayerName = "Flying";
                    // First half of the flight: the bomb scales up to maxScale and turns to 180
                    // degrees.
                    subject.view.transform.DOScale(maxScale, pushDuration * 0.5f).SetEase(Ease.OutSine);
                    subject.view.transform
                        .DOLocalRotate(new Vector3(0, 0, 180), pushDuration * 0.5f, RotateMode.Fast)
                        .SetEase(Ease.Linear);
                    // Second half: it scales back to 1 and turns on to 360 degrees, ending the
                    // same size it started.
                    subject.After(pushDuration * 0.5f, e =>
                    {
                        subject.view.transform.DOScale(1f, pushDuration * 0.5f).SetEase(Ease.InSine);
                        subject.view.transform
                            .DOLocalRotate(new Vector3(0, 0, 360), pushDuration * 0.5f, RotateMode.Fast)
                            .SetEase(Ease.Linear);
                    });
                    // On landing, the new ChainReaction match names this bomb as its active
                    // entity. Bombs caught in this blast are then pushed away from where it
                    // landed.
                    subject.After(pushDuration, e =>
                    {
                        spriteRenderer.sortingLayerName = "Items";
                        Explode(subject, new Match { type = Match.Type.ChainReaction, activeEntity = subject });
                    });
                }
                else
                {
                    // Swaps, double taps, and hits without a match explode the bomb where it
                    // stands.
                    Explode(subject, match);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other bomb feature, this always sets the bomb to one hitpoint, makes it
        /// destroyable and explodes it before hitting the cells in its pattern.
        /// </summary>
        public void Explode(Entity subject, Match match)
        {
            subject.hitpoints = 1;
            subject.destroyOnZeroHitpoints = true;
            explosions.Explode(subject, false);
            // The subject's radius must be a key from 1 to 5 for this lookup.
            var pattern = bombPatterns[subject.bomb.radius];
            for (var j = 0; j < pattern.Length; j++)
            {
                var entity = grid.GetLowestEntityIfValid(subject.gridPosition + pattern[j]);
                if (entity != null)
                {
                    if (entity.bomb.radius > 0)
                    {
                        entity.trickling = false;
                    }

                    explosions.Explode(entity, false, 1, 0, 0.4f, match);
                }
            }

            sounds.explosion.Play();
        }

        /// <summary>
        /// Previews the blast only for a bomb that is not moving. It spawns one indicator for each
        /// in-bounds pattern cell whose field is missing or not blocking.
        /// </summary>
        public void OnTap(Entity subject)
        {
            if (subject.bomb.radius > 0 && !subject.move.active)
            {
                var bombPattern = bombPatterns[subject.bomb.radius];
                for (var i = 0; i < bombPattern.Length; i++)
                {
                    var gridPosition = subject.gridPosition + bombPattern[i];
                    if (!grid.IsValidPosition(gridPosition))
                    {
                        continue;
                    }

                    var field = grid.GetField(gridPosition);
                    if (field == null || !field.blocking)
                    {
                        Obj.CreateGameObject(indicateEffectPrefab, boardView, gridPosition);
                    }
                }
            }
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var brushes = new List<ABrush>();
            Sprite groupIcon = null;
            // Radii 1 to 5 match the keys of bombPatterns. The first prefab with a SpriteRenderer
            // supplies the group icon.
            for (var radius = 1; radius <= 5; radius++)
            {
                var prefab = AssetLoader.Load<GameObject>("Entities/Bomb" + radius, ".prefab", true);
                var spriteRenderer = prefab.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    brushes.Add(new SimpleBrush(Layer.Item, "Bomb", "b" + radius, string.Empty,
                        spriteRenderer.sprite, new FilterRule[0]));
                    if (groupIcon == null)
                    {
                        groupIcon = spriteRenderer.sprite;
                    }
                }
            }

            brushGroups.Add(new BrushGroup("Bomb", groupIcon, brushes));
        }
    }
}
