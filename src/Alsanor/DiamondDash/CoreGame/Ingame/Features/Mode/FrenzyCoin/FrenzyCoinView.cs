/*
 * Places a coin object at a start point, then tweens it to a target after a short pause and hides
 * it when the move finishes.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.FrenzyCoin
{
	public class FrenzyCoinView : MonoBehaviour
    {
		private Vector3 _targetPosition;

		public void Init(Vector3 fromPosition, Vector3 targetPosition)
		{
			gameObject.SetActive(true);
			transform.position = fromPosition;
			_targetPosition = targetPosition;
		}

		public void Run ()
		{
			Sequence mySequence = DOTween.Sequence();
			// Waits 0.2 seconds, moves for 2.5 seconds, then deactivates the object.
			mySequence.AppendInterval(0.2f).Append(transform.DOMove(_targetPosition, 2.5f)).OnComplete(() => gameObject.SetActive(false));
        }
	}
}
