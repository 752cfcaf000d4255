/*
 * Drives a centre gem effect made from two sprite renderers. Both renderers spin without end in
 * opposite directions while a sequence scales the gem up, then grows the glow from zero, holds,
 * and shrinks both to zero. Play and PreviewPlay run that sequence as a coroutine kept in
 * _internalCoroutine, while PlayAsync hands the enumerator to the caller to run. Every start first
 * calls StopInternalAnimations, which stops the coroutine and kills the tweens targeting both
 * transforms, so a replay does not stack spins.
 */
using System.Collections;
using DG.Tweening;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Laser
{
    public class LaserDiamondCenterEffectView : MonoBehaviour, IAnimationPreview
    {
        [SerializeField] private SpriteRenderer _centerGemRenderer;
        [SerializeField] private SpriteRenderer _glowRenderer;
        [SerializeField] private float _inOutDuration;
        [SerializeField] private float _idleDuration;
        [SerializeField] private Vector3 _gemEndScale;
        [SerializeField] private Vector3 _glowEndScale;
        
        //preview
        [SerializeField] private float _timeScale;

        private Coroutine _internalCoroutine;
        
        /// <summary>
        /// Set true when the sequence completes or when the effect is cancelled.
        /// </summary>
        public bool IsAnimationEffectFinished { get; private set; }

        public void CancelAnimation()
        {
            StopInternalAnimations();

            IsAnimationEffectFinished = true;
        }

        public void Play(float duration)
        {
            StopInternalAnimations();
            
            // A tenth of duration goes to each scale step and nine tenths to the hold. With three
            // scale steps the effect lasts 1.2 × duration: for example, 2 s gives 0.2 s steps, a
            // 1.8 s hold and 2.4 s in all.
            _internalCoroutine = StartCoroutine(PlayInternal(duration * 0.1f, duration * 0.9f, _gemEndScale, _glowEndScale));
        }

        public void PreviewPlay()
        {
            StopInternalAnimations();
            
            // Uses the serialized inspector timings scaled by _timeScale, so 0.3 s and 1 s at a
            // scale of 2 become 0.6 s and 2 s.
            _internalCoroutine = StartCoroutine(PlayInternal(
                _inOutDuration * _timeScale,
                _idleDuration * _timeScale,
                _gemEndScale,
                _glowEndScale));
        }

        public IEnumerator PlayAsync(float duration)
        {
            return PlayInternal(duration * 0.1f, duration * 0.9f, _gemEndScale, _glowEndScale);
        }

        private IEnumerator PlayInternal(float inOutDuration, float delayDuration, Vector3 gemScale, Vector3 glowScale)
        {
            _centerGemRenderer.transform.rotation = Quaternion.identity;
            // Makes one full turn every 0.5 s, looped forever; it stops only when tweens on this
            // transform are killed.
            _centerGemRenderer.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, 360.0f), 0.5f, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental)
                .Play();
            
            _glowRenderer.transform.rotation = Quaternion.identity;
            // The glow turns the other way, one full turn every 0.2 s.
            _glowRenderer.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, -360.0f), 0.2f, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental)
                .Play();

            //setup visibility
            _glowRenderer.gameObject.SetActive(true);
            // Zero scale keeps the glow invisible until its grow step, while the gem starts at
            // full size.
            _glowRenderer.transform.localScale = Vector3.zero;

            _centerGemRenderer.transform.localScale = Vector3.one;
            _centerGemRenderer.gameObject.SetActive(true);

            // The two shrink steps are joined, so gem and glow vanish together.
            yield return DOTween.Sequence()
                .Append(_centerGemRenderer.transform.DOScale(gemScale, inOutDuration))
                .Append(_glowRenderer.transform.DOScale(glowScale, inOutDuration))
                .AppendInterval(delayDuration)
                .Append(_centerGemRenderer.transform.DOScale(Vector3.zero, inOutDuration))
                .Join(_glowRenderer.transform.DOScale(Vector3.zero, inOutDuration))
                .WaitForCompletion();

            IsAnimationEffectFinished = true;

            // Kills the endless spins once the sequence has finished.
            DOTween.Kill(_glowRenderer.transform);
            DOTween.Kill(_centerGemRenderer.transform);
        }

        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor, and it fills
            // in these defaults.
            _inOutDuration = 0.3f;
            _idleDuration = 1f;
            _timeScale = 1f;
            _gemEndScale = new Vector3(1.5f, 1.5f, 1.5f);
            _glowEndScale = new Vector3(1.5f, 1.5f, 1.5f);
        }

        private void StopInternalAnimations()
        {
            if (_internalCoroutine != null)
            {
                StopCoroutine(_internalCoroutine);
            }
            
            DOTween.Kill(_glowRenderer.transform);
            DOTween.Kill(_centerGemRenderer.transform);
        }
    }
}
