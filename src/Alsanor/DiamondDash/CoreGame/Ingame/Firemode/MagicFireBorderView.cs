/*
 * Drives a set of fire border effects and one ambient sound as a unit. Init rebuilds each effect's
 * flames. Start, stop and pause forward to every effect, and reach the audio source only when
 * AudioManager reports audio enabled.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Firemode
{
	public class MagicFireBorderView : PuzzleCore.View
	{
		[SerializeField]
		private UIFireBorderEffect[] _fires;

		[SerializeField]
		private AudioSource _ambientSound;

		private bool _initialized;


		public void Init()
		{
			for (int i = 0; i < _fires.Length; i++)
			{
				_fires[i].RebuildFlames();
			}

			_initialized = true;
		}

		public void StartFireMode()
		{
			for (int i = 0; i < _fires.Length; i++)
			{
				_fires[i].StartFire();
			}
			
			if (AudioManager.IsAudioEnabled())
			{
				_ambientSound.Play();
			}
		}

		public void StopFireMode()
		{
			for (int i = 0; i < _fires.Length; i++)
			{
				_fires[i].StopFire(true);
			}
			
			if (AudioManager.IsAudioEnabled())
			{
				_ambientSound.Stop();
			}
		}

		/// <summary>
		/// The same flag goes to every effect. The sound is paused or unpaused only while audio is
		/// enabled.
		/// </summary>
		public void PauseFireMode(bool paused)
		{
			for (int i = 0; i < _fires.Length; i++)
			{
				_fires[i].SetPause(paused);
			}

			if (paused)
			{
				if (AudioManager.IsAudioEnabled())
				{
					_ambientSound.Pause();
				}
			}
			else
			{
				if (AudioManager.IsAudioEnabled())
				{
					_ambientSound.UnPause();
				}
			}
		}
	}
}
