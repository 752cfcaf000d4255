using PuzzleCore;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Serialization;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    /// <summary>
    /// Logo flourish for the finale: the logo spins in, swells together with a fading-in glow and
    /// particles, then disappears.
    /// </summary>
    public class LastHurrayOutroView : View
    {
        const float _introSequenceDuration = 0.15f;
        const float _glowInDuration = 1.2f;

        [SerializeField] bool _startAutomatically;
        [SerializeField] SpriteRenderer _ddLogoSpriteRenderer = null;
        [SerializeField] SpriteRenderer _ddGlowSpriteRenderer = null;
        [SerializeField] ParticleSystem _lastHurrayParticles = null;

        [SerializeField] float _startDelay;
        [SerializeField] float _scaleFactor;
        [SerializeField] float _scaleDuration;

        /// <summary>
        /// The time after which the board effects may start. With the Reset defaults it is (0.25 +
        /// 0.15 + 1.2) * 1 = 1.6 s. It reads _scaleDuration, which StartSequence overwrites, so it
        /// is only right once StartSequence has been called.
        /// </summary>
        public float ReachedFinalPositionDuration {
            get {
                return (_startDelay + _introSequenceDuration + _glowInDuration) * _scaleDuration;
            }
        }

        public bool StartAutomatically { get { return _startAutomatically; } set { _startAutomatically = value; } }

        protected override void Awake()
        {
            base.Awake();

            // All three references are required; a missing one throws before any tween can touch
            // it.
            if (_ddLogoSpriteRenderer == null) {
                throw new MissingComponentException("Missing Sprite component");
            }
            else if (_ddGlowSpriteRenderer == null) {
                throw new MissingComponentException("Missing Sprite component");
            }
            else if (_lastHurrayParticles == null) {
                throw new MissingComponentException("Missing Particles component");
            }

            if (StartAutomatically) {
                StartCoroutine(StartSequence(_scaleDuration));
            }
            else {
                Setup();
            }
        }

        public IEnumerator StartSequence(float timeScale = 1f)
        {
            Setup();
            // Stores the time scale so ReachedFinalPositionDuration matches the run that was just
            // started.
            _scaleDuration = timeScale;
            var introSequenceDuration = _introSequenceDuration * timeScale;
            var glowInDuration = _glowInDuration * timeScale;

            // The start delay is not multiplied by timeScale here, unlike the phase durations that
            // follow.
            yield return DOTween.Sequence()
                .AppendInterval(_startDelay)
                .AppendCallback(() => {
                    _ddLogoSpriteRenderer.gameObject.SetActive(true);
                    _ddGlowSpriteRenderer.gameObject.SetActive(true);
                })
                .Append(_ddLogoSpriteRenderer.gameObject.transform
                    .DORotate(new Vector3(0f, 0f, -360f), introSequenceDuration, RotateMode.FastBeyond360))
                .Join(_ddLogoSpriteRenderer.gameObject.transform.DOScale(
                    new Vector3(1f * _scaleFactor, 1f * _scaleFactor, 1f * _scaleFactor), introSequenceDuration))
                    .AppendCallback(() => {
                        AudioManager.Play(AudioManager.AvailableSounds.LastHurray);
                        _lastHurrayParticles.Stop();
                        // The particle duration is set only while the system is stopped, so it is
                        // set to match the glow phase between Stop and Play.
                        var main = _lastHurrayParticles.main;
                        main.duration = glowInDuration;
                        _lastHurrayParticles.Play();
                    })
                .Append(_ddLogoSpriteRenderer.gameObject.transform.DOScale(
                    new Vector3(_glowInDuration * _scaleFactor, _glowInDuration * _scaleFactor, _glowInDuration * _scaleFactor), glowInDuration))
                .Join(_ddGlowSpriteRenderer.DOFade(1f, glowInDuration)) 
                .Join(_ddGlowSpriteRenderer.gameObject.transform.DOScale(
                    new Vector3(_glowInDuration * _scaleFactor, _glowInDuration * _scaleFactor, _glowInDuration * _scaleFactor), glowInDuration))
                .Append(_ddLogoSpriteRenderer.gameObject.transform.DOScale(
                    new Vector3(0.9f * _scaleFactor, 0.9f * _scaleFactor, 0.9f * _scaleFactor), 0.02f * timeScale))
                .Append(_ddGlowSpriteRenderer.DOFade(0f, 0.1f * timeScale))
                .Join(_ddLogoSpriteRenderer.DOFade(0f, 0f))
                .WaitForCompletion();

            _ddLogoSpriteRenderer.gameObject.SetActive(false);
            _ddGlowSpriteRenderer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Puts both sprites back at their starting scale, rotation and hidden state, with the glow
        /// transparent, so the sequence always starts from the same look.
        /// </summary>
        void Setup() {
            _ddLogoSpriteRenderer.gameObject.transform.localScale =
                    new Vector3(0.2f * _scaleFactor, 0.2f * _scaleFactor, 0.2f * _scaleFactor);
            _ddLogoSpriteRenderer.gameObject.transform.rotation = Quaternion.identity;
            _ddLogoSpriteRenderer.gameObject.SetActive(false);

            _ddGlowSpriteRenderer.color =
                new Color(_ddLogoSpriteRenderer.color.r, _ddLogoSpriteRenderer.color.g, _ddLogoSpriteRenderer.color.b, 0f);
            _ddGlowSpriteRenderer.gameObject.transform.localScale =
                    new Vector3(1f * _scaleFactor, 1f * _scaleFactor, 1f * _scaleFactor);
            _ddGlowSpriteRenderer.gameObject.SetActive(false);

            _lastHurrayParticles.Stop();
        }

        private void Reset() {
            _startDelay = 0.25f;
            _scaleFactor = 1f;
            _scaleDuration = 1f;
            _startAutomatically = true;
        }
    }
}
