/*
 * Fades a highlight sprite in or out with DOTween and reports each finished fade through
 * OnEffectFinishedHandler. Subclasses can override ShowInternal, HideInternal and the lifecycle
 * methods. Show with instant sets full opacity and calls the handler at once; otherwise alpha
 * starts at zero and rises to one over FadeDuration. Disabling the view mid-fade completes the
 * running sequence.
 */
using System;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class GemHighlightEffectView : MonoBehaviour, IEffectView
	{
		public const float FadeInDelay = 1f;

		[SerializeField] protected float FadeDuration;

		protected SpriteRenderer SpriteRenderer;
		protected Sequence Sequence;

		public Action<GameObject> OnEffectFinishedHandler { get; set; }

		protected virtual void Awake()
		{
			SpriteRenderer = GetComponent<SpriteRenderer>();
		}

		protected virtual void OnDisable()
		{
			if (Sequence != null && !Sequence.IsComplete())
			{
				Sequence.Kill(true);
			}
		}

		public void Show(Entity entity, bool instant = false)
		{
			ShowInternal(entity, instant);
		}

		public void Hide()
		{
			HideInternal();
		}

		protected virtual void ShowInternal(Entity entity, bool instant)
		{
			if (instant)
			{
				SpriteRenderer.color = new Color(1, 1, 1, 1);

				// Call finished handler
				if (OnEffectFinishedHandler != null)
				{
					OnEffectFinishedHandler(gameObject);
				}

				return;
			}

			// Alpha is reset to zero first, so a repeated Show always fades from fully
			// transparent.
			SpriteRenderer.color = new Color(1f, 1f, 1f, 0f);
			Sequence = DOTween.Sequence()
				.Append(SpriteRenderer.DOFade(1, FadeDuration))
				.OnComplete(() =>
				{
					if (OnEffectFinishedHandler != null)
					{
						OnEffectFinishedHandler(gameObject);
					}
				});
		}

		protected virtual void HideInternal()
		{
			// Fades from the sprite's current alpha, so hiding halfway through a show starts from
			// partial opacity.
			Sequence = DOTween.Sequence()
				.Append(SpriteRenderer.DOFade(0, FadeDuration))
				.OnComplete(() =>
				{
					if (OnEffectFinishedHandler != null)
					{
						OnEffectFinishedHandler(gameObject);
					}
				});
		}

		protected virtual void Reset()
		{
			FadeDuration = 0.25f;
		}
	}
}
