/*
 * A coin score view that shows every whole unit, because Stepping is 1, and that sends flying
 * effects to an assigned rect when one is set.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.FrenzyCoin
{
	public class CoinScoreView : BaseScoreView
	{
		[SerializeField] protected RectTransform _animationTargetPosition;

		protected override int Stepping
		{
			get { return 1; }
		}

		public override Vector3 GetAnimationTargetPosition()
		{
			if (_animationTargetPosition != null)
			{
				// Gives the world-space centre of the assigned rect.
				return _animationTargetPosition.TransformPoint(_animationTargetPosition.rect.center);
			}

			return base.GetAnimationTargetPosition();
		}
	}
}
