/*
 * Gem growers are "Gg" blockers whose configuration gives a color and hit points. When one is hit
 * down to zero, gameplay pauses and up to four interactable gems of other colors are recolored to
 * its color. Each recolor follows an effect flying from the grower, and the flights run one after
 * another. Its hit points are then reloaded from configuration. Growths requested during a running
 * one wait in sequencedGemGrowing and run in order. Only when that queue is empty is gameplay
 * unpaused and every gem of the last grower's color handed to arrivingEntities. isGrowing, targets
 * and the queue are shared across all growers. The feature also preloads per-color effects and
 * provides level-editor serialization and brushes.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleCore
{
    [RequiresFeatures(typeof(Gem), typeof(Pauses))]
    public class GemGrower : Feature, IDisposable
    {
        /// <summary>
        /// Indices into the array returned by InitLevel.SplitConfiguration; SPAWN_AMOUNT caps how
        /// many gems one growth recolors.
        /// </summary>
        private const int COLOR = 0;
        private const int HIT_POINTS = 1;
        private const int SPAWN_AMOUNT = 4;

        [Inject]
        Grid grid;
        [Inject]
        ArrivingSystem arrivingSystem;
        [Inject]
        ViewFactory viewFactory;
        [Inject]
        DelayedActionSystem delayedActionSystem;
        [Inject]
        LevelEditorViewConfig levelEditorViewConfig;
        [Inject]
        Events events;

        [Inject]
        BoardView boardView;

        private bool isGrowing = false;

        EntityList targets = new EntityList();

        private List<Action> sequencedGemGrowing = new List<Action>();
        /// <summary>
        /// Indexed by color value; only colors present on the grid at preload get an entry.
        /// </summary>
        private AssetProxy<GameObject>[] gemGrowerFX = new AssetProxy<GameObject>[7];

        void IDisposable.Dispose()
        {
            targets.Dispose();
            sequencedGemGrowing.Clear();
        }

        public void OnInitItem(Entity e)
        {
            if (e.definition != "Gg") return;
            var splitConfig = InitLevel.SplitConfiguration(e);

            // COLOR
            ParseColor(e, splitConfig);

            // HIT_POINTS
            ParseHitPoints(e, splitConfig);

            // init
            e.type = FormatEntityType((int)e.gemGrower.color);
            // With destroyOnZeroHitpoints off, the grower stays on the board at zero hit points,
            // so OnHit can make it grow and reset.
            e.blocking = true;
            e.hittableByNeighbors = true;
            e.destroyOnZeroHitpoints = false;
        }

        public void OnHit(Entity e, Match match)
        {
            if (e.IsGemGrower() && e.hitpoints == 0)
            {
                // A growth is already in progress, so this one is queued rather than overlapping
                // the shared targets and pause state.
                if (isGrowing)
                {
                    sequencedGemGrowing.Add(() => { GrowGemsForEntity(e); });
                }
                else
                {
                    // Gameplay pauses once at the start of a chain and resumes only after the last
                    // queued growth finishes.
                    events.PauseGameplay(this, true);
                    GrowGemsForEntity(e);
                }
            }
        }

        public void OnRegisterAssetProxiesToPreload()
        {
            // Each color is loaded once, even when several growers share it.
            var colors = grid.items.Flatten().Where(EntityGemGrowerExtensions.IsGemGrower).Select(e => (int)e.gemGrower.color).Distinct();

            foreach (int color in colors)
                gemGrowerFX[color] = (AssetLoader.LoadLater<GameObject>("FX/fx_gemGrower" + color, ".prefab", false));
        }

        private void GrowGemsForEntity(Entity e)
        {
            isGrowing = true;

            // Restores hit points from the configuration so the grower can be worn down again.
            ParseHitPoints(e, InitLevel.SplitConfiguration(e));

            // Gems already of the grower's color or not interactable are skipped; fewer than four
            // candidates gives fewer targets.
            targets.SetRandom(item => item.type == "Gem" && item.color != e.gemGrower.color && item.canInteract, SPAWN_AMOUNT);

            float time = 0;
            if (targets.Count > 0)
            {
                for (int i = 0; i < targets.Count; ++i)
                {
                    Entity target = targets[i];
                    // Blocks use of the gem until ReplaceEntityColor sets it back to interactable
                    // after the recolor.
                    target.interactable = false;

                    // Each effect starts at the grower's local position on the board view, created
                    // now but moved only after its delay.
                    var fx = Obj.CreateGameObject(gemGrowerFX[(int)e.gemGrower.color], boardView.gameObject, e.view.transform.localPosition);
                    float duration = UnityEngine.Random.Range(0.3f, 0.6f);

                    // Flights are staggered: with durations 0.4 and 0.5, the first flies 0–0.4 s
                    // and recolors at 0.4, and the second flies 0.4–0.9 s and recolors at 0.9.
                    DOTween.Sequence().AppendInterval(time)
                        .AppendCallback(() =>
                        {
                            fx.transform.DOLocalMove(target.view.transform.localPosition, duration)
                                .SetEase(Ease.InOutSine)
                                .OnComplete(() =>
                                {
                                    UnityEngine.Object.Destroy(fx);
                                });
                        });

                    time += duration;

                    delayedActionSystem.After(time, () =>
                    {
                        ReplaceEntityColor(e, target);
                    });
                }
            }
            else
            {
                Debug.LogWarningFormat("Gem grower could not find any targets, growing stack size of {0}.", sequencedGemGrowing.Count);
            }

            // Runs after the last recolor, or on the next scheduling step when there were no
            // targets, because time is then 0.
            delayedActionSystem.After(time, () =>
            {
                e.view.UpdateSprite();
                isGrowing = false;

                if (sequencedGemGrowing.Count > 0)
                {
                    // The oldest queued growth starts next and sets isGrowing again, so the pause
                    // carries over.
                    sequencedGemGrowing.PopFirst().Invoke();
                }
                else
                {
                    events.PauseGameplay(this, false);
                    // Every gem of this grower's color is fed to arrivingEntities, so recolored
                    // gems can take part in matches.
                    DetectMatches(e.gemGrower.color);
                }
            });
        }

        private void ParseColor(Entity e, string[] splitConfig)
        {
            int color = 0;
            // If parsing fails, the error is logged and the color falls back to 0.
            if (!int.TryParse(splitConfig[COLOR], out color)) Debug.LogError("Could not parse config " + splitConfig[COLOR]);
            e.gemGrower.color = (EntityColor)color;
        }

        private void ParseHitPoints(Entity e, string[] splitConfig)
        {
            // Parses straight into e.hitpoints, which TryParse sets to 0 on failure.
            if (!int.TryParse(splitConfig[HIT_POINTS], out e.hitpoints)) Debug.LogError("Could not parse config " + splitConfig[HIT_POINTS]);
        }

        private string FormatEntityType(int color)
        {
            return "GemGrowerGem" + color;
        }

        private string FormatConfiguration(int color, int hitPoints)
        {
            return "Gg_" + color + ":" + hitPoints;
        }

        private void ReplaceEntityColor(Entity gemGrower, Entity target)
        {
            if (target != null)
            {
                target.color = gemGrower.gemGrower.color;
                target.spriteIndex = (int)gemGrower.gemGrower.color;
                target.interactable = true;
                if (target.view != null)
                {
                    target.view.UpdateView();
                    target.view.UpdateSprite();
                }
                else Debug.LogWarning("GemGrower target view was destroyed, pause or block targets...");
            }
            else Debug.LogWarning("GemGrower target was destroyed, pause or block targets...");
        }

        private void DetectMatches(EntityColor matchColor)
        {
            // The null check skips empty grid cells.
            var matching = grid.items.Find(e => e != null && e.color == matchColor);
            arrivingSystem.arrivingEntities.AddRange(matching);
        }

        public void OnLevelEditorInitItem(Entity e)
        {
            if (e.definition != "Gg") return;

            e.hitpoints = 0;
        }

        public bool OnLevelEditorSerializeEntity(Entity e, ref string serialized)
        {
            if (e.IsGemGrower())
            {
                var splitConfig = InitLevel.SplitConfiguration(e);

                // COLOR
                ParseColor(e, splitConfig);

                // Hit points come from the prefab's HitpointsView sprite count minus one; for
                // example, 4 sprites give 3.
                var entity = AssetLoader.Load<GameObject>("Entities/" + FormatEntityType((int)e.gemGrower.color));
                var hitPoints = entity.GetComponent<HitpointsView>().sprites.Length - 1;

                serialized = FormatConfiguration((int)e.gemGrower.color, hitPoints);
                return true;
            }
            return false;
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var gemGrowerEntities = new List<ABrush>();
            foreach (EntityColor gemGrowerColor in EntityColorExtensions.GetActualColors())
            {
                int color = (int)gemGrowerColor;
                // One brush per actual color, serialized with 0 hit points; the group's icon is
                // the first brush's sprite.
                gemGrowerEntities.Add(SimpleBrush.CreateSimpleItem(FormatEntityType(color), FormatConfiguration(color, 0)));
            }

            brushGroups.Add(new BrushGroup("Gem grower brushes", gemGrowerEntities[0].sprite, gemGrowerEntities));
        }
    }
}
