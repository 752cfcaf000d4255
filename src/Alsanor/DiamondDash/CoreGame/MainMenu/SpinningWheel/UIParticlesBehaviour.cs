/*
 * While the time scale is zero or below, advances a still-running particle system each frame by
 * unscaled frame time so it keeps animating.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
	public class UIParticlesBehaviour : MonoBehaviour 
	{
		public ParticleSystem particles;

		void Update()
		{
			if(!particles.isStopped && Time.timeScale <= 0)
			{
				Debug.Log("particles.isStopped " + particles.isPlaying);
				particles.Simulate(Time.unscaledDeltaTime, true, false);
			}
		}
	}
}
