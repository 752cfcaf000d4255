/*
 * Shows one board background tile: SetCorner takes the variation set at that index and puts a
 * Random() pick from it into the renderer cached in Awake.
 */
using UnityEngine;

namespace PuzzleCore
{
	[System.Serializable]
	public class SpriteSet
	{
		public Sprite[] variations;
	}

	public class BoardBackgroundView : MonoBehaviour
	{
		private SpriteRenderer spriteRender;
		public SpriteSet[] corners;

		void Awake()
		{
			spriteRender = GetComponent<SpriteRenderer>();
		}

		public void SetCorner(int type)
		{
			spriteRender.sprite = corners[type].variations.Random();
		}
	}
}
