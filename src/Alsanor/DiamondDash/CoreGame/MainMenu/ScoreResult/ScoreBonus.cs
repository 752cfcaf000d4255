/*
 * Sets up the bonus display on the score result screen for a given bonus value. Configure picks
 * one of two animation clips, enables its state and applies it at once with Sample, then turns the
 * lightning effects on only for a positive bonus.
 */
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.FXLightning;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult
{
    public class ScoreBonus : MonoBehaviour
    {
        [SerializeField] private ScoreResultCommonRoot _sceneRoot;

        [SerializeField] private FXLightningController[] _fxLightningEffects;

        [Header("Animations")]
        [SerializeField] private Animation _bonusAnimationController;

        [SerializeField] private AnimationClip _simpleBonusAnimation;
        [SerializeField] private AnimationClip _bonusAnimation;


        public void Configure(int bonus)
        {
            var lightningFxActive = false;

            // A bonus of 0 or below uses the simple clip and leaves every lightning effect
            // disabled.
            if (bonus > 0)
            {
                _bonusAnimationController.clip = _bonusAnimation;
                lightningFxActive = true;
            }
            else
            {
                _bonusAnimationController.clip = _simpleBonusAnimation;
            }

            _bonusAnimationController[_bonusAnimationController.clip.name].enabled = true;
            _bonusAnimationController.Sample();
            _bonusAnimationController.enabled = false;
            _bonusAnimationController.enabled = true;

            ToggleLightningFX(lightningFxActive);
        }


        /// <summary>
        /// Enabling first deactivates each effect's object and configures it; disabling only turns
        /// the component off and leaves the object's active state alone.
        /// </summary>
        private void ToggleLightningFX(bool active)
        {
            foreach (var fxLightningEffect in _fxLightningEffects)
            {
                if (active)
                {
                    SetupLightningFX(fxLightningEffect);
                }

                fxLightningEffect.enabled = active;
            }
        }

        private void SetupLightningFX(FXLightningController fxLightningEffect)
        {
            fxLightningEffect.gameObject.SetActive(false);
            fxLightningEffect.Configure();
        }

        /// <summary>
        /// Forwards the clip index to the scene root, which plays the cue state at that index.
        /// </summary>
        public void PlayScoreCueClip(int clip)
        {
            _sceneRoot.PlayScoreCueClip(clip);
        }
    }
}
