/*
 * Makes "ᴹ" items collectables that, when hit while they still have hitpoints, fly in an arc to a
 * target cell. There they destroy the item and take its place. They stay unhittable from the hit
 * until they land. The flight length depends on distance and a configurable time per cell, and the
 * view's hitpoints display is lowered by one when it takes off. The class also registers an editor
 * brush and an auto-amount objective.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore
{
    [Serializable]
    public class MoveableCollectableAnimationConfig
    {
        /// <summary>
        /// Seconds of flight per cell of distance.
        /// </summary>
        public float durationPerUnit = 0.25f;
    }

    public class MovableCollectable : Feature
    {
        [Inject]
        private Configuration configuration;

        [Inject]
        private DelayedActionSystem delayedActionSystem;

        [Inject]
        private Grid grid;

        [Inject]
        private Pool pool;

        /// <summary>
        /// The pool of target cells FindTarget picks from.
        /// </summary>
        private EntityList targets = new EntityList();

        private MoveableCollectableAnimationConfig AnimationConfig
        {
            get { return configuration.core.animations.moveableCollectable; }
        }

        public void OnInitItem(Entity e)
        {
            if (e.definition == "ᴹ") // calculated and overwritten by LevelEditor
            {
                e.type = "MovableCollectable";
                e.hitable = true;
                e.hittableByNeighbors = true;
                // Hitpoints come from the configuration, with a default of 1. The item never
                // matches, swaps or trickles, so it only moves by flying.
                e.hitpoints = e.ParseConfiguration(1);
                e.matchable = false;
                e.swappable = false;
                e.trickling = false;
                e.triggerByHitting = true;
            }
        }

        public void OnHit(Entity subject, Match match)
        {
            if (subject.type == "MovableCollectable")
            {
                // A target is picked on every hit, but the flight starts only when hitpoints
                // remain.
                subject.hitable = false;    // always become inactive on the next hit that is delivered
                var target = FindTarget();
                if (subject.hitpoints > 0)
                {
                    // move entity to target at new layer
                    MoveToTargetCurved(target, subject);
                }
            }
        }

        private IntVector2 FindTarget()
        {
            // Returns the grid position of the first element of the list that SetRandom returns
            // for the gem predicate.
            return targets.SetRandom(EntityGemExtensions.IsGem)[0].gridPosition;
        }

        private void MoveToTargetCurved(IntVector2 target, Entity entity)
        {
            grid.SetEntityLayer(entity, Layer.Flying);
            var endValue = (Vector3) target;
            var originPosition = (Vector3) entity.gridPosition;

            var middle = (originPosition + endValue) / 2f;
            middle.y += 1;

            // Duration is the distance times the configured time per cell, with a floor of 0.5
            // seconds. At 0.25 per cell, 4 cells gives 1 second and 1 cell is raised from 0.25 to
            // 0.5.
            var duration = (endValue - originPosition).magnitude * AnimationConfig.durationPerUnit;
            duration = Mathf.Max(0.5f, duration);

            var view = entity.view;
            if (view)
            {
                var missileView = view.GetComponent<IHitpointsView>();
                // The view shows one hitpoint fewer as soon as it takes off, and its sprite is
                // drawn above all other entities during the flight.
                missileView.SetHitpoints(entity.hitpoints - 1);
                // set missile sorting layer above all entities during move
                var missileRenderer = view.GetComponent<SpriteRenderer>();
                SortingLayerConstants.MoveToFlyingLayer(missileRenderer);
                view.transform.DOLocalMove(endValue, duration);
            }

            // The arrival step runs after the same duration as the tween, so the entity lands in
            // the data as the view reaches the cell.
            delayedActionSystem.After(duration, () => HandleArrived(entity, target));
        }

        private void HandleArrived(Entity entity, IntVector2 targetPos)
        {
            var targetItem = grid.GetItem(targetPos);
            if (targetItem != null)
            {
                // Whatever item sits on the target cell is destroyed together with its view, and
                // the collectable becomes hittable again on the item layer there.
                pool.DestroyEntity(targetItem);
                Obj.Destroy(targetItem.view);
            }

            entity.move.target = targetPos;
            entity.hitable = true;
            grid.SetEntityLayer(entity, Layer.Item);
        }

        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            brushGroups.AddSimpleBrushGroup(Layer.Item, "MovableCollectable", "ᴹ");
        }

        public void OnLevelEditorInitPossibleObjectives(List<Objective> objectives)
        {
            objectives.Add(new Objective() {type = "MovableCollectable", autoAmount = true});
        }
    }
}
