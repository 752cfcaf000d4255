/*
 * Yield instruction that keeps a coroutine waiting until a particle system finishes.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    public class WaitForParticleSystem : CustomYieldInstruction
    {
        private readonly ParticleSystem _particleSystem;
        private readonly bool _waitForChildren;

        public WaitForParticleSystem(ParticleSystem particleSystem, bool waitForChildren)
        {
            _particleSystem = particleSystem;
            _waitForChildren = waitForChildren;
        }

        public override bool keepWaiting
        {
            get
            {
                // With the time scale at zero or below, completion is judged by playback time
                // reaching the main duration. Otherwise waiting ends once the system (and
                // optionally its children) is no longer alive, or once it is paused.
                if(Time.timeScale <= 0 )
                {
                    return _particleSystem.time < _particleSystem.main.duration;
                }
                return _particleSystem.IsAlive(_waitForChildren) && !_particleSystem.isPaused;
            }
        }
    }
}
