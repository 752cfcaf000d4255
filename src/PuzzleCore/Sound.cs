using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// A sound effect by its resource path; the clip is loaded on first play and played on a shared
	/// AudioSource.
	/// </summary>
	public class Sound
	{
		private static AudioSource source;

		public readonly string path;
		public readonly string extension;

		private AudioClip clip;

		public Sound(string path, string extension)
		{
			this.path = path;
			this.extension = extension;
		}

		public void Play()
		{
			if (clip == null)
			{
				clip = Resources.Load<AudioClip>(path);
			}
			if (source == null)
			{
				var go = new GameObject("Sounds");
				Object.DontDestroyOnLoad(go);
				source = go.AddComponent<AudioSource>();
			}
			if (clip != null)
			{
				source.PlayOneShot(clip);
			}
		}

		/// <summary>
		/// Plays the sound for something at a board position; the board's sounds are 2D, so the
		/// position does not change how it sounds.
		/// </summary>
		public void Play(Vector3 position)
		{
			Play();
		}
	}
}
