/*
 * Animates the plasma ball with a DOTween sequence built in Start. The ball scales from zero to
 * GemsDissolvedRowCount gems over the growing time. Then the glowing diamond hides, and an
 * implosion sprite shrinks from scale 5 to zero while the ball shrinks to a tenth.
 * IsAnimationEffectFinished turns true on completion or on CancelAnimation, and
 * WaitUntilAnimationHasFinished polls that flag every frame.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Plasma
{
	public class PlasmaBallEffectView : MonoBehaviour
	{
		public float GrowingDuration;
		public float IdleDuration;
		public float ExplosionDuration;
		[Tooltip("A scale of 1 is equivalent to the size of 1 gem, since we've adjusted all graphic's PixelPerUnit values")]
		public int GemsDissolvedRowCount;
		public float TimeScale;

		[SerializeField] SpriteRenderer _glowingDiamond;
		[SerializeField] GameObject _plasmaBallGameObject;
		[SerializeField] SpriteRenderer _implosion;

		Sequence _sequence;
		readonly Vector3 _fadeOutScale = new Vector3(0.1f, 0.1f, 0.1f);

		/// <summary>
		/// Returns the unscaled GrowingDuration. TimeScale is applied only to the durations passed
		/// in Start.
		/// </summary>
		public float DurationUntilExplosion
		{
			get { return GrowingDuration; }
		}

		public bool IsAnimationEffectFinished { get; private set; }

		public IEnumerator WaitUntilAnimationHasFinished()
		{
			yield return new WaitUntil(() => IsAnimationEffectFinished);
		}

		public void CancelAnimation()
		{
			// Kill(false) stops without jumping to the end, so OnComplete does not run. The flag
			// is set here instead, to release anyone waiting.
			_sequence.Kill(false);

			IsAnimationEffectFinished = true;
		}

		void Start()
		{
			// Runs after the creator has set public fields such as GemsDissolvedRowCount in the
			// same frame, so those values shape the animation.
			PlayInternal(GrowingDuration * TimeScale, IdleDuration * TimeScale,
				ExplosionDuration * TimeScale, Vector3.one * GemsDissolvedRowCount);
		}

		/// <summary>
		/// Editor defaults applied when the component is added or reset in the inspector.
		/// </summary>
		void Reset()
		{
			GrowingDuration = 0.3f;
			IdleDuration = 0f;
			ExplosionDuration = 0.2f;
			TimeScale = 1f;
			GemsDissolvedRowCount = 5;
		}

		void PlayInternal(float ballGrowInDuration, float delayDuration, float explosionDuration, Vector3 growingScale)
		{
			_glowingDiamond.gameObject.SetActive(true);
			_plasmaBallGameObject.transform.localScale = Vector3.zero;
			_implosion.gameObject.SetActive(false);

			_sequence = DOTween.Sequence()
				.Append(_plasmaBallGameObject.transform.DOScale(growingScale, ballGrowInDuration))
				.AppendCallback(()=>
					{
						_glowingDiamond.gameObject.SetActive(false);
						_implosion.gameObject.transform.localScale = Vector3.one*5f;
						_implosion.gameObject.SetActive(true);
					})
				.Append(_implosion.transform.DOScale(Vector3.zero, explosionDuration))
				.Join(_plasmaBallGameObject.transform.DOScale(_fadeOutScale, explosionDuration))
				.OnComplete(() =>
					{
						IsAnimationEffectFinished = true;
					});
		}
	}
}
