using UnityEngine;

/// <summary>
/// Sets up and emits particles.
/// </summary>
public class ParticlesPlayer : MonoBehaviour
{
	public ParticleSystem particles;

	/// <summary>
	/// Show a burst of particles with the specified count.
	/// </summary>
	/// <param name="count">Count.</param>
	public void ShowParticles (int count = 10)
	{
		// Spawns count particles at once, whether or not the system is playing.
		particles.Emit (count);
	}

	/// <summary>
	/// Starts the continuous emission of the particles.
	/// </summary>
	public void StartContinuousEmission ()
	{
		// With looping on, emission keeps going until StopEmission.
		particles.loop = true;
		particles.Play ();
	}

	/// <summary>
	/// Stops the emission of the particles.
	/// </summary>
	public void StopEmission ()
	{
		// Clearing loop means a later Play runs only one cycle.
		particles.loop = false;
		particles.Stop ();
	}
}
