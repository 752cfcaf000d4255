/*
 * Moves a particle-and-trail effect in a straight hop from a start transform to a target transform
 * with DOTween, then hides it once the trail has faded. Configure captures the start and end world
 * positions; until it is called they are zero vectors. Enabling the object calls ShowHintEffect,
 * which parks the effect at the start, turns particle emission on and tweens X and Y separately.
 * When the Y tween ends, emission stops and a coroutine waits trailTurnOffDelay before parking and
 * hiding the effect again.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.FXLightning
{
    public class FXLightningController : MonoBehaviour
    {
        private Vector3 trailStartPosition;
        private Vector3 trailEndPosition;

        /// <summary>
        /// Time waited after the move ends before hiding; with default values 1 + 1 gives 2
        /// seconds.
        /// </summary>
        private float trailTurnOffDelay;

        [Space, Header("Objects to Setup"), SerializeField]
        private RectTransform trailEffectTransform = default;
        [SerializeField]
        private ParticleSystem trailParticleSystem = default;
        [SerializeField]
        private TrailRenderer trailRenderer = default;
        [SerializeField]
        private RectTransform trailStartTransform = default;
        [SerializeField]
        private RectTransform trailTargetTransform = default;

        [Space, Header("Trail Move Values"), SerializeField]
        private Ease moveEaseX = Ease.OutSine;
        [SerializeField]
        private Ease moveEaseY = Ease.OutSine;
        [SerializeField, Range(0, 60)]
        private float moveTime = 1;

        [Space, Header("Trail Renderer Values"), SerializeField, Range(0, 10)]
        private float trailFadeTime = 1;

        public void Configure()
        {
            // Positions are read once here, so later moves of the start or target transforms are
            // ignored until Configure is called again.
            trailStartPosition = trailStartTransform.position;
            trailEndPosition = trailTargetTransform.position;
            trailRenderer.time = trailFadeTime;
            trailTurnOffDelay = trailFadeTime + moveTime;
        }

        private void OnGUI()
        {
            // Re-applied on every GUI event so inspector edits to trailFadeTime or moveTime take
            // effect during play without calling Configure.
            trailRenderer.time = trailFadeTime;
            trailTurnOffDelay = trailFadeTime + moveTime;
        }

        private void OnEnable()
        {
            if (gameObject.activeSelf)
            {
                ShowHintEffect();
            }
        }

        /// <summary>
        /// This function does not get called externally. Please use ShowHintEffect instead for effect setup.
        /// </summary>
        private void InitEffectTransforms()
        {
            trailEffectTransform.position = trailStartPosition;
            trailEffectTransform.gameObject.SetActive(true);
        }

        public void ShowHintEffect()
        {
            InitEffectTransforms();
            PlayHintTrailAnimation();
        }

        /// <summary>
        /// Plays the animation which motions the hint trail effect around the screen
        /// </summary>
        private void PlayHintTrailAnimation()
        {
            ToggleTrailEmission(true);
            // X and Y use separate tweens with their own eases so the path can curve; only the Y
            // tween has a completion callback, which works because both last moveTime.
            trailEffectTransform.DOMoveX(trailEndPosition.x, moveTime).SetEase(moveEaseX);
            trailEffectTransform.DOMoveY(trailEndPosition.y, moveTime).SetEase(moveEaseY).OnComplete(TweenComplete);
        }

        private void TweenComplete()
        {
            ToggleTrailEmission(false);
            StartCoroutine(WaitAndTurnOffTrailEffect());
        }

        private void ToggleTrailEmission(bool enable)
        {
            var trailEmission = trailParticleSystem.emission;
            trailEmission.enabled = enable;
        }

        /// <summary>
        /// Wait long enough to get the effect off screen and fade out. 
        /// Also turns off the effect after waiting for trail to fade
        /// </summary>
        private System.Collections.IEnumerator WaitAndTurnOffTrailEffect()
        {
            yield return new WaitForSeconds(trailTurnOffDelay);
            trailEffectTransform.position = trailStartPosition;
            trailEffectTransform.gameObject.SetActive(false);
        }
    }
}
