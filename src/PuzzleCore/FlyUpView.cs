/*
 * Shows a sprite that moves to a world position while shrinking to half scale over 0.75 seconds,
 * then destroys itself; FlyToPos returns that duration so callers can wait for it.
 */
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore
{
	public class FlyUpView : View
	{
		public SpriteRenderer spriteRenderer;

		private const float duration = .75f;

		public float FlyToPos (Sprite sprite, Vector3 pos)
		{
			spriteRenderer.sprite = sprite;
			gameObject.SetActive (true);
			transform.localScale = Vector3.one;

			transform.DOScale(Vector3.one / 2, duration);
			transform.DOMove (pos, duration).OnComplete (() => Destroy(gameObject));

			return duration;
		}
	}
}
