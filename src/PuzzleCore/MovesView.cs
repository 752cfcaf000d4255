/*
 * Shows the moves left. FixedUpdate polls round.movesLeft and writes the label only when the value
 * changes; the starting value of -1 forces the first write. Init converts the label's UI position
 * into board-camera world space, so it must run before FlyToMovesValue tweens objects to that
 * spot.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

namespace PuzzleCore
{
	[RegisterAs(typeof(IMovesView))]
	public class MovesView : View, IMovesView
	{
		[Inject] protected BoardView boardView;
		[Inject] protected Round round;

		public TextMeshProUGUI movesValue;
		private Vector3 movesValuePosition;

		private int moves = -1;

		public virtual void Init()
		{
			var movesValuePositionOnScreen = RectTransformUtility.WorldToScreenPoint(movesValue.canvas.worldCamera, movesValue.transform.position);
			movesValuePosition = boardView.boardCamera.ScreenToWorldPoint (movesValuePositionOnScreen);
		}

		protected virtual void FixedUpdate ()
		{
			int movesLeft = round.movesLeft;
			if (moves != movesLeft) {
				movesValue.text = movesLeft.ToString();
				moves = movesLeft;
			}
		}

		public void FlyToMovesValue (GameObject target, float duration, bool destroyAfter = true)
		{
			var tween = target.transform.DOMove (movesValuePosition, duration);
			if (destroyAfter) {
				tween.OnComplete (() => Destroy(target));
			}
		}
	}
}
