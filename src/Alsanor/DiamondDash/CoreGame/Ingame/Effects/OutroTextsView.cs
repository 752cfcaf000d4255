using PuzzleCore;
using TMPro;
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    /// <summary>
    /// Shows the "time is over" text: it becomes visible instantly, scales from the start scale to
    /// the end scale along the curve, holds, then hides.
    /// </summary>
    public class OutroTextsView : View
    {
        [SerializeField] bool _startAutomatically;
        [SerializeField] GameObject _timeIsOverGameObject = null;

        [SerializeField] float _startDelay = 0f;
        [SerializeField] float _inDuration;
        [SerializeField] float _onScreenDuration;
        [SerializeField] Vector3 _startScale;
        [SerializeField] Vector3 _endScale;
        [SerializeField] AnimationCurve _scaleCurve;

        TextMeshProUGUI _timeIsOverTextMesh;

        public bool StartAutomatically { get { return _startAutomatically; } set { _startAutomatically = value; } }

        protected override void Awake()
        {
            base.Awake();

            if (_timeIsOverGameObject == null) {
                throw new MissingComponentException("Missing Sprite component");
            }
            
            
            _timeIsOverTextMesh = _timeIsOverGameObject.GetComponent<TextMeshProUGUI>();

            _timeIsOverGameObject.SetActive(false);

            if (StartAutomatically) {
                StartCoroutine(StartSequence());
            }
        }

        public IEnumerator StartSequence(float timeScale = 1f)
        {
            // Starting at zero alpha keeps the text hidden through the start delay, until the
            // zero-length fade sets it visible.
            _timeIsOverTextMesh.color = new Color(_timeIsOverTextMesh.color.r, _timeIsOverTextMesh.color.g, _timeIsOverTextMesh.color.b, 0f);
            _timeIsOverGameObject.transform.localScale = _startScale;
            
            _timeIsOverGameObject.SetActive(true);
            yield return DOTween.Sequence()
                .AppendInterval(_startDelay * timeScale)
                .Append(_timeIsOverTextMesh.DOFade(1f, 0))
                .Append(_timeIsOverGameObject.transform.DOScale(_endScale, _inDuration * timeScale).SetEase(_scaleCurve))
                .AppendInterval(_onScreenDuration * timeScale)
                .Append(_timeIsOverTextMesh.DOFade(0f, 0))
                .WaitForCompletion();

            _timeIsOverGameObject.SetActive(false);
        }

        private void Reset() {
            _inDuration = 0.25f;
            _onScreenDuration = 1f;
            _startDelay = 0f;
            _startScale = Vector3.one;
            _endScale = Vector3.one;
            // A linear 0 to 1 curve, so by default the scale tween is plain linear.
            _scaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
            _startAutomatically = true;

        }
    }
}
