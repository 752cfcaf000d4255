/*
 * Destroys its GameObject once Engine.time passes a deadline, which Awake sets to time seconds
 * ahead.
 */
using UnityEngine;

namespace PuzzleCore
{
	public class DestroyView : MonoBehaviour
	{
		public float time;
		float destroyTime;

		void Awake ()
		{
			destroyTime = Engine.time + time;
		}

		void Update ()
		{
			if (Engine.time > destroyTime) {
				Destroy(gameObject);
			}
		}
	}
}
