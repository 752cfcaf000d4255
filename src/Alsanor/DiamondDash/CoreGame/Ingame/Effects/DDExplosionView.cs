/*
 * Restarts a set of particle systems. Play starts each one as configured. PlayWitDuration stops
 * each one with its children, makes it non-looping with a one-second duration and plays it again.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
	public class DDExplosionView : MonoBehaviour
	{
		[SerializeField] ParticleSystem[] _listParticleEffects;

		public void PlayWitDuration(float duration)
		{
			for (int i = 0; i < _listParticleEffects.Length; i++)
			{
				var ps = _listParticleEffects[i];
				ps.Stop(true);

				var main = ps.main;
				main.duration = 1;
				main.loop = false;
				ps.Play();
			}
		}

		public void Play()
		{
			for (int i = 0; i < _listParticleEffects.Length; i++)
			{
				_listParticleEffects[i].Play();
			}
		}
	}
}
