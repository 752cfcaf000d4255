/*
 * Animates one gem sprite being pulled into a point. The caller sets the sprite from an entity's
 * color with SetSprite, runs StartAnimation as a coroutine and then polls HasFinished. The tween
 * sequence may first push the gem out to a fixed distance from the target. It then stretches the
 * gem along the line to the target, waits, and moves it onto the target while shrinking it.
 */
using JetBrains.Annotations;
using DG.Tweening;
using System.Collections;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BlackHole
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class BlackHoleBoostTriggerEffectGemView : MonoBehaviour
    {
        /// <summary>
        /// Tall, thin stretch used when the direction to the target has a nonzero y. The flipped
        /// variant is wide instead and is used for purely horizontal directions, so the long axis
        /// always lies along the line to the target.
        /// </summary>
        private static readonly Vector3 Scale = new Vector3(0.2f, 2f);
        private static readonly Vector3 ScaleFlipped = new Vector3(2f, 0.2f);
        private static readonly Vector3 FinalSizeScale = new Vector3(0.1f, 0.1f);
        /// <summary>
        /// A gem closer than this to the target is first pushed back out to exactly this distance
        /// before being pulled in.
        /// </summary>
        private const float HoleCenterToGemDistance = 2f;

        [SerializeField] private GemColorToSpriteMapping _gemMapping;
        
        private SpriteRenderer _spriteRenderer;

        public bool HasFinished { get; set; }
        
        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        [NotNull]
        public IEnumerator StartAnimation([NotNull] Vector3 from, [NotNull] Vector3 to, float duration = 0.5f)
        {
            HasFinished = false;
            Sequence tweenSequence = DOTween.Sequence();

            // The direction is measured from the gem's current position and is fixed for the whole
            // sequence, including the rotation below.
            Vector3 direction = to - transform.position;
            float distance = direction.magnitude;
            float delay = duration;
            // Example: at distance 0.5 the gem moves 1.5 units directly away from the target,
            // ending 2 units out. The wait after it is then halved so the extra step does not
            // lengthen the whole effect as much.
            if (distance < HoleCenterToGemDistance)
            {
                tweenSequence.Append
                (
                    transform.DOMove(transform.position - direction.normalized * (HoleCenterToGemDistance - distance),
                        duration)
                );
                delay = duration / 2f;
            }

            Vector3 rotation = new Vector3();
            // Rotation is set only when both components are nonzero; axis-aligned directions keep
            // zero rotation and get their orientation from the choice of Scale or ScaleFlipped.
            // Example: direction (1, 1) gives atan(1) = 45°, so z = -45, which turns the local up
            // axis onto the diagonal.
            if (direction.x != 0f && direction.y != 0f)
            {
                rotation.z = -Mathf.Rad2Deg *
                             ((direction.y < 0f || direction.y > 0f)
                                 ? Mathf.Atan(direction.x / direction.y)
                                 : 90f);
            }

            transform.eulerAngles = rotation;

            // Join runs the stretch alongside the push-out move when that move exists, otherwise
            // from the start of the sequence. The move to the target and the shrink then run
            // together after the wait.
            tweenSequence.Join(transform.DOScale((direction.y < 0f || direction.y > 0f) ? Scale : ScaleFlipped,
                    duration))
                .AppendInterval(delay)
                .Append(transform.DOMove(to, duration)) // movement towards black hole
                .Join(transform.DOScale(FinalSizeScale, duration)); // shrink gem

            yield return tweenSequence.WaitForCompletion();

            HasFinished = true;
        }

        public void SetSprite(Entity e)
        {
            // Picks the sprite for the entity's color from the serialized mapping.
            _spriteRenderer.sprite = _gemMapping.GetMappedTypeOfColor(e.color);
        }
    }
}
