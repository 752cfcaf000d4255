/*
 * Draws a horizontal fill by setting a RectTransform's right anchor to a 0 to 1 fraction,
 * optionally updates a text label, and raises ProgressHasChanged once a set completes. SetProgress
 * either applies the value at once or tweens it with DOTween. A lower target is animated as a
 * wrap-around: fill to 1, reset to 0, then fill to the target.
 */
using System;
using DG.Tweening;
using Alsanor.DiamondDash.Services;
using UnityEngine;
using TMPro;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
	public class ProgressBar : MonoBehaviour
	{
		public EventHandler<EventArgs> ProgressHasChanged;

		[SerializeField]
		private TextMeshProUGUI _progressBarTxt;

		[SerializeField]
		private RectTransform _progressBarRect;
		
		private float _progressFill = 0.0f;
		[NonSerialized]
		private Sequence _animation;
		
		public ProgressBar()
		{
		}
		
		public void Configure(float percentage, string text)
		{
			SetProgressFill(percentage, text);
		}
		
		public void SetProgress(float percentage, string text = "", bool animated = false)
		{
			float duration = 1f;
			float start = 0f;

			// A running tween is paused rather than killed before the new value is applied.
			if (_animation != null && _animation.IsPlaying())
			{
				_animation.Pause();
			}
			
			if (animated)
			{
				_animation = DOTween.Sequence();

				// First we will play a fill animation
				if (_progressFill > percentage)
				{
					// Example: going from 0.8 to 0.3 tweens 0.8 to 1 over 1s, snaps to 0, and then
					// tweens 0 to 0.3 starting at 1.1s.
					_animation.Insert(start, DOTween.To(() => _progressFill, (val) => SetProgressFill(val, text), 1f, duration));

					// set the fill to 0 so that we can start a new
					_animation.AppendCallback(() => {
						SetProgressFill(0, text);
					});

					start += 0.1f + duration;
				}
				
				_animation.Insert(start, DOTween.To(() => _progressFill, (val) => SetProgressFill(val, text), percentage, duration))
					.OnComplete(() =>
					{
						UpdateProgressHandler();
					});
			}
			else
			{
				SetProgressFill(percentage, text);
				UpdateProgressHandler();
			}
		}

		private void UpdateProgressHandler()
		{
			EventHandler<EventArgs> handler = ProgressHasChanged;
			if (handler != null)
			{
				handler(this, new EventArgs());
			}
		}


		public string Text
		{
			get { return _progressBarTxt.text; }
			set { _progressBarTxt.text = value; }
		}

		private void SetProgressFill(float newFill, string newText = "")
		{
			_progressFill = newFill;
			// An empty string leaves the current label text unchanged.
			if (newText.Length > 0)
			{
				Text = newText;
			}
			UpdateProgressFill(newFill);
		}

		private void UpdateProgressFill(float percentage)
		{
			// Values outside 0 to 1 are stored in _progressFill as given but drawn clamped.
			float percentageValue = Mathf.Clamp(percentage, 0, 1);
			var anchorMax = new Vector2(percentageValue, _progressBarRect.anchorMax.y);
			_progressBarRect.anchorMax = anchorMax;
		}
	}
}
