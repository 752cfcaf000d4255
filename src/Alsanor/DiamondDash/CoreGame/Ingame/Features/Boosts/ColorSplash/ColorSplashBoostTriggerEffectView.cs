/*
 * Plays the splash at the color-splash landing point by starting a cloud particle system, a star
 * particle system and a lens-flare tween together. Start throws if any of the three serialized
 * references is unset.
 */
using System;
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash
{
    public class ColorSplashBoostTriggerEffectView : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _cloudEffect;
        [SerializeField] private ParticleSystem _starEffect;
        [SerializeField] private SimpleSpriteTweenEffectView _lensFlareEffect;

        private void Start()
        {
            if (_cloudEffect == null)
                throw new ArgumentNullException("Cloud Effect", "ColorSplashBoostTriggerEffectView Failure: No cloud effect defined!");

            if (_starEffect == null)
                throw new ArgumentNullException("Star Effect", "ColorSplashBoostTriggerEffectView Failure: No star effect defined!");

            if (_lensFlareEffect == null)
                throw new ArgumentNullException("Lens Flare Effect", "ColorSplashBoostTriggerEffectView Failure: No lens flare effect defined!");
        }

        /// <summary>
        /// All three effects start at the same moment. Replaying on the reused instance restarts
        /// them in place.
        /// </summary>
        public void Play()
        {
            _cloudEffect.Play();
            _starEffect.Play();
            _lensFlareEffect.Play();
        }
    }
}
