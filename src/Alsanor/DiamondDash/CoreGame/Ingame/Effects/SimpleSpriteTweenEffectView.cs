/*
 * Tweens up to four sprite properties (rotation, local position, scale and colour), each chosen in
 * the inspector. A property is tweened only when its flag is on and its start and end values
 * differ. All active tweens share one duration, one loop count and the loop type DOTween applies
 * when none is given, while each property has its own ease curve. Play runs from Start and snaps
 * each active property to its start value before tweening toward the end value. It is also public,
 * so other code can call it.
 */
using DG.Tweening;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SimpleSpriteTweenEffectView : MonoBehaviour
    {
        [SerializeField]
        private bool _tweenPos;
        [Tooltip("The start local position, which the object will have on instantiation.")]
        [SerializeField]
        private Vector3 _startPosition;
        [Tooltip("The target local position, which the object will be tweened to.")]
        [SerializeField]
        private Vector3 _endPosition;
        [SerializeField]
        private AnimationCurve _posCurve;

        [SerializeField]
        private bool _tweenRotation;
        [SerializeField]
        private RotateMode _tweenRotationType;
        [Tooltip("The start rotation, which the object will have on instantiation.")]
        [SerializeField]
        private Vector3 _startRotation;
        [Tooltip("The target rotation, which the object will be tweened to.")]
        [SerializeField]
        private Vector3 _endRotation;
        [SerializeField]
        private AnimationCurve _rotationCurve;

        [SerializeField]
        private bool _tweenScale;
        [Tooltip("The start scale, which the object will have on instantiation.")]
        [SerializeField]
        private Vector3 _startScale;
        [Tooltip("The target scale, which the object will be tweened to.")]
        [SerializeField]
        private Vector3 _endScale;
        [SerializeField]
        private AnimationCurve _scaleCurve;

        [SerializeField]
        private bool _tweenColor;
        [Tooltip("The start sprite color, which the object will have on instantiation.")]
        [SerializeField]
        private Color _startColor;
        [Tooltip("The target sprite color, which the object will be tweened to.")]
        [SerializeField]
        private Color _endColor;
        [SerializeField]
        private AnimationCurve _colorCurve;

        [Tooltip("The tween animation duration of one iteration.")]
        [SerializeField]
        private float _duration;
        /// <summary>
        /// With _duration 1 and _amountOfLoops 3, each active tween takes 3 seconds in total before
        /// stopping.
        /// </summary>
        [Tooltip("Defines amount of loops. The value -1 will set the animation into infinity mode.")]
        [SerializeField]
        private int _amountOfLoops;


        /// <summary>
        /// Cached in Awake and used only by the colour tween.
        /// </summary>
        [System.NonSerialized]
        private SpriteRenderer _spriteRenderer;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Play runs in Start, not Awake, so the cached SpriteRenderer from Awake is ready for the
        /// colour tween.
        /// </summary>
        private void Start()
        {
            Play();
        }

        /// <summary>
        /// Reset supplies inspector defaults: every tween flag off, start equal to end, linear
        /// curves, one-second duration and endless looping.
        /// </summary>
        private void Reset()
        {
            _startPosition = Vector3.zero;
            _endPosition = Vector3.zero;
            _tweenPos = false;
            _posCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);

            // Start and end rotation are both (1,1,1) Euler degrees, so the equality check in Play
            // skips rotation until one of them is changed.
            _startRotation = Vector3.one;
            _endRotation = Vector3.one;
            _tweenRotation = false;
            _tweenRotationType = RotateMode.Fast;
            _rotationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);

            _startScale = Vector3.one;
            _endScale = Vector3.one;
            _tweenScale = false;
            _scaleCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);

            _startColor = Color.white;
            _endColor = Color.white;
            _tweenColor = false;
            _colorCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);

            _duration = 1f;
            _amountOfLoops = -1;
        }

        public void Play()
        {
            // The equality check also keeps a start value from being applied when it would produce
            // no motion. A disabled or unchanged property keeps whatever the transform or renderer
            // had.
            if (_tweenRotation && _startRotation != _endRotation)
            {
                // Rotation is set as a world rotation from Euler angles, while position and scale
                // below are set locally.
                gameObject.transform.rotation = Quaternion.Euler(_startRotation);
                // The rotate mode chosen in the inspector decides how DOTween reaches the Euler
                // target, and the same ease curve applies to every loop.
                gameObject.transform.DORotate(_endRotation, _duration, _tweenRotationType)
                         .SetEase(_rotationCurve)
                         .SetLoops(_amountOfLoops);
            }

            if (_tweenPos && _startPosition != _endPosition)
            {
                // The start is set as a local position, and DOLocalMove targets a local position
                // as well.
                gameObject.transform.localPosition = _startPosition;
                gameObject.transform.DOLocalMove(_endPosition, _duration)
                         .SetEase(_posCurve)
                         .SetLoops(_amountOfLoops);
            }

            if (_tweenScale && _startScale != _endScale)
            {
                gameObject.transform.localScale = _startScale;
                // The Vector3 overload scales each axis separately, so non-uniform start and end
                // scales are kept.
                gameObject.transform.DOScale(_endScale, _duration)
                         .SetEase(_scaleCurve)
                         .SetLoops(_amountOfLoops);
            }

            if (_tweenColor && _startColor != _endColor)
            {
                _spriteRenderer.color = _startColor;
                // DOColor tweens all four channels, so a difference in alpha alone is enough to
                // fade the sprite.
                _spriteRenderer.DOColor(_endColor, _duration)
                               .SetEase(_colorCurve)
                               .SetLoops(_amountOfLoops);
            }
        }
    }
}
