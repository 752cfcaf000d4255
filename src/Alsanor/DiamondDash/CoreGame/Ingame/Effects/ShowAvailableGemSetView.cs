/*
 * Runs an endless pulse on a sprite. Over 0.75 s the sprite fades to transparent while scaling to
 * 1.5, then over 0.05 s it returns to full opacity at scale 0.75, and the cycle repeats. Start
 * builds the loop, and OnDisable kills it.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{

    [RequireComponent(typeof(SpriteRenderer))]
    public class ShowAvailableGemSetView : MonoBehaviour {

        [System.NonSerialized]
        private SpriteRenderer _spriteRenderer;
        private Sequence _sequence;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void OnDisable()
        {
            // Kill(true) completes the tween before killing it, so the sprite is left at the
            // sequence's end values instead of mid-pulse.
            if (_sequence != null && !_sequence.IsComplete()) {
                _sequence.Kill(true);
            }
        }

        private void Start()
        {
            _sequence = DOTween.Sequence();

            float expandDuration = 0.75f;
            float shrinkDuration = 0.05f;

            // Each phase is a nested sequence with the scale inserted at time 0, so fade and scale
            // run together for the same duration.
            _sequence.Append(
                DOTween.Sequence().Append(_spriteRenderer.DOFade(0f,expandDuration))
                .Insert(0f, transform.DOScale(1.5f, expandDuration)));
            
            _sequence.Append(
                DOTween.Sequence().Append(_spriteRenderer.DOFade(1f, shrinkDuration))
                .Insert(0f, transform.DOScale(0.75f, shrinkDuration)));

            // A loop count of -1 repeats the two phases until the sequence is killed.
            _sequence.SetLoops(-1);
        }
    }
}
