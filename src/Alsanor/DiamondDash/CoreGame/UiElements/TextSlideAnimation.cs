/*
 * Swaps a TextMeshPro label's text with a two-phase slide: the label moves left by xOffset while
 * fading out, takes the new text, jumps to xOffset right of its original spot and slides back
 * while fading in. Each phase takes half of animationTime. _currentSequence stays non-null for the
 * whole swap, which makes overlapping calls exit at once and is what
 * AreNavigationAnimationsRunning reports.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextSlideAnimation : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private TextMeshProUGUI _text;

        private Sequence _currentSequence;

        public Coroutine ExecuteAsync(string newText, float xOffset, float animationTime)
        {
            return StartCoroutine(Run(newText, xOffset, animationTime));
        }

        public IEnumerator Run(string newText, float xOffset, float animationTime)
        {
            // If there is a running animation we dont want to override the current one, so we exit.
            if (_currentSequence != null)
                yield break;

            // An animationTime of 0.6 gives 0.3 seconds per phase.
            float stepAnimationTime = animationTime / 2;
            // Stored before moving so the second phase ends exactly where the label started.
            Vector2 originalAnchorPosition = _rectTransform.anchoredPosition;

            _currentSequence = DOTween.Sequence()
                .Insert(0, _rectTransform.DOAnchorPosX(originalAnchorPosition.x - xOffset, stepAnimationTime))
                .Insert(0, _text.DOFade(0, stepAnimationTime));

            yield return _currentSequence.WaitForCompletion();

            _text.text = newText;
            // With original x 0 and offset 50 the label goes out to -50, jumps to 50 and slides
            // back to 0.
            _rectTransform.anchoredPosition = originalAnchorPosition + new Vector2(xOffset, 0);

            _currentSequence = DOTween.Sequence()
                .Insert(0, _rectTransform.DOAnchorPosX(originalAnchorPosition.x, stepAnimationTime))
                .Insert(0, _text.DOFade(1, stepAnimationTime));

            yield return _currentSequence.WaitForCompletion();

            // Cleared only here, after both phases, which lets the next Run proceed.
            _currentSequence = null;
        }

        public bool AreNavigationAnimationsRunning()
        {
            return _currentSequence != null;
        }

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _text = GetComponent<TextMeshProUGUI>();
        }
    }
}
