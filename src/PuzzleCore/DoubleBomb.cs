/*
 * Turns large matches and level items defined as "b" into bomb entities, and when a bomb is
 * triggered it explodes every entity at the offsets stored for its radius. OnProcessMatch picks a
 * radius from the match shape. Create places a fresh entity on the grid, and Init gives it bomb
 * settings before a view is made for it. A hitpoint trigger blasts the pattern once while the bomb
 * survives, then again 1.2 seconds later with the bomb destroying itself; any other trigger gives
 * one self-destroying blast. OnTap previews the blast area, and OnLevelEditorInitBrushes offers
 * one editor brush per radius.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
    public class DoubleBomb : Feature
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
        /// Offsets from the bomb's cell, keyed by radius 1 to 5; every lookup by bomb.radius needs
        /// one of these keys. No pattern includes (0, 0). Radius 1 holds the 4 orthogonal
        /// neighbours and radius 2 the 8 surrounding cells. Radius 3 holds 20 cells (a 5 by 5
        /// square less its corners and centre), radius 4 holds 36 cells and radius 5 holds 68.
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

        private const float scaleTime = 0.6f;
        /// <summary>
        /// Upper bound of the editor brush loop; it matches the highest key in bombPatterns.
        /// </summary>
        private const int maxRadius = 5;
        private const float maxScale = 2.5f;

        public DoubleBomb()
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
        /// Returns true only when it created a bomb at the match's active entity. Checking the
        /// block branch first means such a match gets radius 2 even when it also has four or more
        /// entities in lines.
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
                // Four entities give radius 1; from five on, the radius is entities minus two,
                // capped at the pattern count. For example 5 gives 3, 6 gives 4, and 7 or 8 give
                // 5. Radius 2 only comes from the block branch above.
                int radius = match.entitiesInLines == 4 ? 1 : Math.Min(bombPatterns.Count, match.entitiesInLines - 2);
                Create(match.activeEntity.gridPosition, radius);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places the bomb at rest at pos, because move.target and position are the same cell, and
        /// registers it as the grid item there.
        /// </summary>
        public Entity Create(IntVector2 pos, int radius)
        {
            var e = pool.CreateEntity();
            e.layer = Layer.Item;
            e.move.target = pos;
            e.position = pos;
            grid.SetItem(pos, e);

            // Init runs before viewFactory.Create, so prefab and the other bomb fields are already
            // set when the view is built.
            Init(radius, e);

            viewFactory.Create(e);
            return e;
        }

        /// <summary>
        /// Shared by level loading and match creation. The prefab name follows the radius, so
        /// radius 3 uses "Bomb3".
        /// </summary>
        private void Init(int radius, Entity e)
        {
            e.type = "Bomb";
            e.prefab = "Bomb" + radius;
            e.swappable = true;
            e.trickling = true;
            e.triggerBySwapping = true;
            e.triggerByDoubleTapping = true;
            e.triggerByHitting = true;
            // Keeps the bomb alive when its hitpoints run out, so OnTrigger and Explode decide
            // when it goes. Explode switches this back to true when it self-destructs.
            e.destroyOnZeroHitpoints = false;
            e.bomb.radius = radius;
        }

        /// <summary>
        /// Returns true when the subject is a bomb with a positive radius and was handled here;
        /// otherwise returns false and leaves it alone.
        /// </summary>
        public bool OnTrigger(Entity subject, TriggerType type, Match match)
        {
            // Being triggered disables interaction at once, so the bomb cannot be swapped or
            // tapped while it is waiting to explode.
            if (subject.bomb.radius > 0)
            {
                subject.interactable = false;

                // A bomb hit by something else explodes twice. The first blast leaves it standing
                // and able to trickle, and the second blast 1.2 seconds later removes it. Both
                // blasts use the same match.
                if (type == TriggerType.Hitpoint)
                {
                    Explode(subject, false, match);
                    subject.trickling = true;
                    subject.After(1.2f, e => Explode(subject, true, match));
                }
                else
                {
                    // Swap, double-tap and other triggers give one blast that removes the bomb
                    // straight away.
                    Explode(subject, true, match);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// With selfDestruct, the bomb is set to one hitpoint and made destroyable before it is
        /// exploded itself. The pattern blast that follows runs in both modes.
        /// </summary>
        public void Explode(Entity subject, bool selfDestruct, Match match)
        {
            if (selfDestruct)
            {
                subject.hitpoints = 1;
                subject.destroyOnZeroHitpoints = true;
                explosions.Explode(subject, false);
            }

            // The subject's radius picks the offsets, so its radius must still be 1 to 5 when this
            // runs.
            var pattern = bombPatterns[subject.bomb.radius];
            for (var j = 0; j < pattern.Length; j++)
            {
                // Each offset is added to the bomb's grid cell. Cells where GetLowestEntityIfValid
                // returns null are skipped.
                var entity = grid.GetLowestEntityIfValid(subject.gridPosition + pattern[j]);
                if (entity != null)
                {
                    // Neighbouring bombs stop trickling before they are hit.
                    if (entity.bomb.radius > 0)
                    {
                        entity.trickling = false;
                    }

                    // The match is passed on with each hit, so entities hit by the blast receive
                    // the same match object.
                    explosions.Explode(entity, false, 1, 0, 0.4f, match);
                }
            }

            // Plays once per Explode call, so a hit bomb plays the sound twice, once for each
            // blast.
            sounds.explosion.Play();
        }

        /// <summary>
        /// Previews the blast only for a bomb that is not moving. One indicator effect is made for
        /// each in-bounds pattern cell whose field is missing or not blocking.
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

        /// <summary>
        /// Makes one brush per radius from 1 to maxRadius, using the sprite of the prefab
        /// "Entities/Bomb" plus the radius. The brush id is "b" plus the radius.
        /// </summary>
        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var brushes = new List<ABrush>();
            Sprite groupIcon = null;
            for (var radius = 1; radius <= maxRadius; radius++)
            {
                var prefab = AssetLoader.Load<GameObject>("Entities/Bomb" + radius, ".prefab", true);
                var spriteRenderer = prefab.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    brushes.Add(new SimpleBrush(Layer.Item, "Bomb", "b" + radius, string.Empty,
                        spriteRenderer.sprite, new FilterRule[0]));
                    // The first radius whose prefab has a SpriteRenderer supplies the group icon.
                    // If none has one, the group is added with a null icon and no brushes.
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
