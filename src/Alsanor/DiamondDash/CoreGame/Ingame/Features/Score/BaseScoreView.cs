/*
 * Displays a score and animates it toward each new value, clamped to a maximum and rounded down to
 * a step.
 */
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score
{
	public abstract class BaseScoreView : MonoBehaviour
	{
		[SerializeField] protected TextMeshProUGUI _scoreText;

		protected Coroutine _animationCoroutine;
		protected int _score;
		[SerializeField] protected int _maxScore = 999999999;
		[SerializeField] protected float _scoreAnimDuration = 0.5f;

		protected virtual int Stepping
		{
			get { return DdConfiguration.InGame.DefaultScoreSteppingIngame; }
		}

		public virtual void UpdateScore(int newScore)
		{
			SetScoreAnimated(newScore);
		}

		public virtual Vector3 GetAnimationTargetPosition()
		{
			RectTransform t = GetComponent<RectTransform>();
			if (t != null)
			{
				return t.TransformPoint(t.rect.center);
			}

			return Vector3.zero;
		}

		protected virtual void Start()
		{
			if (_scoreText == null)
			{
				// A view without score text fails at Start instead of on the first update.
				throw new System.MissingFieldException("ScoreView", "ScoreText");
			}
			SetScore(0);
		}

		protected virtual void SetScore(int score)
		{
			// The value is clamped to 0 to _maxScore, and integer division then rounds it down to
			// a multiple of Stepping. Example: Stepping 10 turns 1234 into 1230.
			_score = MathUtils.Clamp(score, 0, _maxScore) / Stepping * Stepping;
			TextUtils.FormatScore(_scoreText, _score);
		}

		protected virtual void SetScoreAnimated(int score)
		{
			int clampedScore = MathUtils.Clamp(score, 0, _maxScore);
			
			// Tweens from the currently shown value to the target over _scoreAnimDuration, calling
			// SetScore on each step.
			DOTween.To(() => _score, (val) => { SetScore(val); }, clampedScore, _scoreAnimDuration);
		}
	}
}
