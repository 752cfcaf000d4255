/*
 * Plays a short pop on a spawned sprite. It scales to 1.5 in 0.1 s, then during the next 0.1 s
 * fades to half alpha while scaling back to 1. Afterwards it calls the finished handler and
 * destroys itself. Disabling it early completes the sequence, which runs that same callback.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class BoostSpawnEffectView : MonoBehaviour, IEffectView
	{
		SpriteRenderer _spriteRenderer;
		Sequence _sequence;

		public Action<GameObject> OnEffectFinishedHandler { get; set; }

		void OnDisable()
		{
			if (_sequence != null && !_sequence.IsComplete())
			{
				_sequence.Kill(true);
			}
		}

		void Awake()
		{
			_spriteRenderer = GetComponent<SpriteRenderer>();
		}
		
		void Start()
		{
			_sequence = DOTween.Sequence();
			_sequence.Append(gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.1f))
					.Insert(0.1f, _spriteRenderer.DOFade(0.5f, 0.1f))
					.Append(gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f))
					.OnComplete(() =>
					{
						if (OnEffectFinishedHandler != null)
						{
							OnEffectFinishedHandler(gameObject);
						}

						Destroy(gameObject);
					});
		}
	}
}
