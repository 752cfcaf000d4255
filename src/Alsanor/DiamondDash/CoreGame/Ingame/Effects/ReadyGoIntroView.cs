/*
 * Plays a two-step text intro: the first object fades in, scales from the start scale to the end
 * scale, stays on screen and disappears, then the second object does the same, and at the end both
 * are deactivated. Awake caches both text components, hides the objects and resets their scale,
 * and starts the sequence itself only when the auto-start flag is set. Otherwise a caller can run
 * StartSequence as a coroutine and wait on it. Each run first zeroes alpha and resets scale, so it
 * starts from the same state.
 */
using System.Collections;
using DG.Tweening;
using PuzzleCore;
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    public class ReadyGoIntroView : View
    {
        [SerializeField]
        private bool _startAutomatically;
        [SerializeField]
        private GameObject _readyGameObject;
        [SerializeField]
        private GameObject _goGameObject;

        [SerializeField]
        private float _startDelay;
        [SerializeField]
        private float _inDuration;
        [SerializeField]
        private float _onScreenDuration;
        [SerializeField]
        private Vector3 _startScale;
        [SerializeField]
        private Vector3 _endScale;
        [SerializeField]
        private AnimationCurve _scaleCurve;

        private TextMeshProUGUI _readyGameObjTextMesh;
        private TextMeshProUGUI _goGameObjTextMesh;

        /// <summary>
        /// Only Awake reads this flag, so changing it after Awake has run does not start or stop
        /// anything.
        /// </summary>
        public bool StartAutomatically {
            get { return _startAutomatically; }
            set { _startAutomatically = value; }
        }

        public IEnumerator StartSequence()
        {
            // Alpha is cleared but RGB is kept, so the text stays invisible until its
            // zero-duration fade in the sequence. The objects are activated just below, and
            // without this they would show at full opacity during the start delay.
            _readyGameObjTextMesh.color = new Color(_readyGameObjTextMesh.color.r, _readyGameObjTextMesh.color.g, _readyGameObjTextMesh.color.b, 0);
            _goGameObjTextMesh.color = new Color(_goGameObjTextMesh.color.r, _goGameObjTextMesh.color.g, _goGameObjTextMesh.color.b, 0);

            _readyGameObject.transform.localScale = _startScale;
            _goGameObject.transform.localScale = _startScale;

            _readyGameObject.SetActive(true);
            _goGameObject.SetActive(true);
            AudioManager.Play(AudioManager.AvailableSounds.ReadyGo);

            // With the Reset defaults (delay 0, in 0.25, on screen 1.0) one run lasts 0 + 0.25 +
            // 1.0 + 0.25 + 1.0 = 2.5 seconds. The zero-duration fades act as instant alpha
            // switches between the steps.
            yield return DOTween.Sequence()
                      .AppendInterval(_startDelay)

                      .Append(_readyGameObjTextMesh.DOFade(1, 0))
                      .Append(_readyGameObject.transform.DOScale(_endScale, _inDuration).SetEase(_scaleCurve))
                      .AppendInterval(_onScreenDuration)
                      .Append(_readyGameObjTextMesh.DOFade(0, 0))

                      .Append(_goGameObjTextMesh.DOFade(1, 0))
                      .Append(_goGameObject.transform.DOScale(_endScale, _inDuration).SetEase(_scaleCurve))
                      .AppendInterval(_onScreenDuration)
                      .Append(_goGameObjTextMesh.DOFade(1, 0))
                      .WaitForCompletion();

                      // Both objects are deactivated once the sequence completes, whatever alpha
                      // they were left at.
                      _readyGameObject.SetActive(false);
                      _goGameObject.SetActive(false);
        }

        protected override void Awake()
        {
            base.Awake();

            // The text components are looked up only here, so StartSequence depends on Awake
            // having run first.
            _readyGameObjTextMesh = _readyGameObject.GetComponent<TextMeshProUGUI>();
            _goGameObjTextMesh = _goGameObject.GetComponent<TextMeshProUGUI>();

            _readyGameObject.SetActive(false);
            _goGameObject.SetActive(false);

            _readyGameObject.transform.localScale = _startScale;
            _goGameObject.transform.localScale = _startScale;

            if (StartAutomatically)
            {
                StartCoroutine(StartSequence());
            }
        }

        /// <summary>
        /// Reset supplies inspector defaults. Start and end scale are equal, so nothing visibly
        /// scales until they are set, and the linear 0-to-1 curve leaves the scale ease linear.
        /// </summary>
        private void Reset()
        {
            _inDuration = 0.25f;
            _onScreenDuration = 1.0f;
            _startDelay = 0.0f;
            _startScale = Vector3.one;
            _endScale = Vector3.one;
            _scaleCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
            _startAutomatically = true;
        }
    }
}
