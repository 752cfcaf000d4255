/*
 * Turns a qualifying match into a "BlockerRemover" item at the active entity's cell. When that
 * item is triggered, it hits its own cell, picks one target and flies an effect from the item into
 * the target's view. The target explodes after 0.3 s and the effect is removed after 0.5 s.
 * Targets are blocking entities, or entities whose type counts toward an unfinished objective, and
 * otherwise any matchable entity. A swapped item takes the candidate lying closest to the swap
 * direction; an item that was not swapped takes a random one. The shared targets list is refilled
 * on each search.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;

namespace PuzzleCore
{
    class BlockerRemover : Feature
    {

        [Inject]
        private Pool pool;
        [Inject]
        private Round round;
        [Inject]
        private Explosions explosions;
        [Inject]
        private HitEntity hitEntity;
        [Inject]
        private ViewFactory viewFactory;
        [Inject]
        private Sounds sounds;
        [Inject]
        private DelayedActionSystem delayedAction;

        /// <summary>
        /// Scratch list reused by every FindTarget call; its contents are only valid until the next
        /// call.
        /// </summary>
        private EntityList targets = new EntityList();

        readonly AssetProxy<GameObject> flyingObjectiveRemoverPrefab = AssetLoader.LoadLater<GameObject>("FX/FlyingObjectiveRemover");

        public bool OnProcessMatch(Match match)
        {
            // A match with blockCount 1 and totalLineLength 4 qualifies; a total of 5 or more
            // returns false here.
            if (match.blockCount > 0 && match.totalLineLength < 5)
            {
                Create(match.activeEntity.gridPosition);
                return true;
            }
            return false;
        }

        public bool OnTrigger(Entity e, TriggerType type)
        {
            // Any trigger type counts, as long as the entity is a BlockerRemover.
            if (e.type == "BlockerRemover")
            {
                Execute(e);
                return true;
            }
            return false;
        }

        public Entity Create(IntVector2 pos)
        {
            var e = pool.CreateEntity();
            e.type = "BlockerRemover";
            e.move.target = pos;
            e.position = pos;
            e.layer = Layer.Item;
            e.swappable = true;
            e.trickling = true;
            e.triggerBySwapping = true;
            e.triggerByDoubleTapping = true;
            e.triggerByDestroying = true;
            viewFactory.Create(e);
            return e;
        }

        private void Execute(Entity subject)
        {
            // The remover's own cell is hit first, so this still happens when no target is found.
            hitEntity.HitPosition(subject);
            var target = FindTarget(subject);
            if (target == null) return;

            GameObject flyingRemover = null;

            if (target.view != null)
            {
                // The effect is parented to the target's view at a local offset of subject minus
                // target position, so tweening its local position to zero carries it from the
                // remover onto the target in 0.3 s.
                flyingRemover = Obj.CreateGameObject(flyingObjectiveRemoverPrefab, target.view.gameObject, subject.position - target.position);
                flyingRemover.transform.DOLocalMove(Vector3.zero, 0.3f);
            }

            // The explosion waits 0.3 s to coincide with the end of the flight, and it is
            // scheduled even when the target has no view.
            target.After(0.3f, (e) =>
            {
                explosions.Explode(e);
            });

            if (flyingRemover != null)
            {
                // Removal comes 0.2 s after the explosion.
                delayedAction.After(0.5f, () =>
                {
                    Obj.Destroy(flyingRemover);
                });
            }
            
            sounds.objectiveRemover.Play();
        }

        private Entity FindTarget(Entity subject)
        {
            Entity result = null;
            var pos = subject.gridPosition;

            // An entity's objectiveType is used when set, otherwise its type; the remover's own
            // cell is always excluded.
            targets.Set(e =>
                (e.blocking || round.objectiveProgress.Any(a => a.type == (e.objectiveType ?? e.type) && a.currentAmount < a.targetAmount)) &&
                e.canBeHit && e.gridPosition != pos);
            // Falls back to any matchable entity only when no blocker or objective entity can be
            // hit.
            if (targets.Count == 0)
                targets.Set(e => e.canMatch && e.gridPosition != pos);
            if (targets.Count == 0) return null;
            if (subject.swap.active)
            {
                // Points from the swap origin to the current position, which is the direction the
                // remover was swapped in.
                var fromVec = subject.position - subject.swap.from;
                var angleSwap = Mathf.Atan2(fromVec.y, fromVec.x) * Mathf.Rad2Deg;
                var minDiff = float.MaxValue;
                foreach (var e in targets)
                {
                    var targetVec = e.position - subject.position;
                    var angleTarget = Mathf.Atan2(targetVec.y, targetVec.x) * Mathf.Rad2Deg;
                    // DeltaAngle wraps the difference into -180..180, so with a swap at 0° a
                    // target at 10° scores 10 and one at -170° scores 170. Strict < keeps the
                    // first of equal candidates.
                    var d = Mathf.Abs(Mathf.DeltaAngle(angleTarget, angleSwap));
                    if (d < minDiff)
                    {
                        minDiff = d;
                        result = e;
                    }
                }
            }
            else
                result = targets.Random();
            return result;
        }
    }
}
