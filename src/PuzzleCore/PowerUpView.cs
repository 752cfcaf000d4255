/*
 * Power-up charge meter whose UI fill image tweens toward a 0-1 amount. Charge spawns the
 * charge-up effect at a world source point and flies it to the meter. The meter's spot is
 * converted from the canvas camera to board-camera space. Start must run first to find that
 * camera.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.Ingame;

namespace PuzzleCore
{
	public class PowerUpView : View
	{
		[Inject] private BoardView boardView;

		[SerializeField] private Image fillImage;

		private Tweener currentTween;
		private Camera cam;

		[SerializeField] private float effectDuration = 1.0f;
		[SerializeField] private float chargeDuration = 0.5f;

		private AssetProxy<GameObject> effectPrefab = AssetLoader.LoadLater<GameObject>("FX/fx_charge_up", ".prefab", false);

		private void Start()
		{
			cam = GetComponentInParent<Canvas> ().worldCamera;
		}

		public void Show()
		{
			gameObject.SetActive (true);
		}

		public void Hide()
		{
			gameObject.SetActive (false);
		}

		public void Reset()
		{
			fillImage.fillAmount = 0;
		}

		/// <summary>
		/// Stores the new tween without stopping one already running.
		/// </summary>
		public void AnimateTo(float value, float delay = 0)
		{
			currentTween = fillImage.DOFillAmount (value, chargeDuration).SetDelay(delay);
		}

		public void Charge(float value, Vector2 globalSourcePosition)
		{
			Vector2 powerupValuePositionOnScreen = RectTransformUtility.WorldToScreenPoint(cam, transform.position);
			Vector3 endPosition = boardView.boardCamera.ScreenToWorldPoint (powerupValuePositionOnScreen);

			var go = Obj.CreateGameObject (effectPrefab.asset, boardView);
			go.transform.position = globalSourcePosition;
			go.transform.DOMove (endPosition, effectDuration);

			if (currentTween != null)
			{
				currentTween.Kill ();
			}

			// Replaces any running fill. The fill starts at 60% of the flight: with the default 1
			// s flight it starts at 0.6 s and lasts 0.5 s, ending 0.1 s after the effect arrives.
			currentTween = fillImage.DOFillAmount (value, chargeDuration).SetDelay(effectDuration * 0.6f);
		}
	}
}
