/*
 * Wraps one serialized ParticleSystem, which Execute plays on demand.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.LoveBurst
{
    public class LoveBurstDiamondParticleSystemView : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _particleSystem;

        private void Start()
        {
            // Throws at Start if no particle system was assigned, so a missing reference shows up
            // before Execute is called.
            if (_particleSystem == null)
            {
                throw new System.ArgumentNullException("Particle System",
                    $"{nameof(LoveBurstDiamondParticleSystemView)} Failure: No particle system assigned!");
            }
        }

        public void Execute()
        {
            _particleSystem.Play();
        }
    }
}
