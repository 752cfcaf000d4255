/*
 * Sizes and places the sprite frames behind the board and drives their visibility and shaking.
 * OnUpdateBoardBackgrounds must run first: it builds one parent object under the board view and
 * creates the default frame, the magic-fire frame (only when the fire system is available) and a
 * hidden fade-out overlay under it. The other handlers only toggle these objects or shake the
 * shared parent, so every child moves together.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Background
{
	using DG.Tweening;
	using Features.MagicFire;
	using PuzzleCore;
	using UnityEngine;

	internal class BoardBackgroundFrame : Feature
	{
		[Inject]
		private BoardView _boardView;

		[Inject]
		private MagicFiremodeSystem _fireSystem;

		private readonly AssetProxy<GameObject> _boardFramePrefab = PrefabLoader.LoadLater<GameObject>("BoardFrameDefault");
		private readonly AssetProxy<GameObject> _magicFireBoardFramePrefab = PrefabLoader.LoadLater<GameObject>("FiremodeFrame");
		private readonly AssetProxy<GameObject> _fadeOutBackgroundOverlay = PrefabLoader.LoadLater("FadeOutBoardOverlay");

		private GameObject _boardFrameParentGameObject;
		private GameObject _boardFrameView;
		private GameObject _magicFireBoardFrame;
		private GameObject _fadeOutBoardOverlay;

		private Tweener _shakeTweener;

		/// <summary>
		/// Every frame gets 1.3 units of padding in x and y, so it reaches past the outer cells,
		/// while the overlay gets none and covers exactly the cell area.
		/// </summary>
		public void OnUpdateBoardBackgrounds(IntVector2 size, Grid grid)
		{
			var padding = new Vector3(1.3f, 1.3f, 0f);

			// A new parent object is created on each call, and the fields are pointed at the new
			// children.
			_boardFrameParentGameObject = new GameObject("BoardFrameParent");
			_boardFrameParentGameObject.transform.SetParent(_boardView.transform, false);

			_boardFrameView = PrefabLoader.CreateGameObject(_boardFramePrefab.asset, _boardFrameParentGameObject, new Vector3(0, 0, 0));
			_boardFrameView.name = "BoardFrameView";
			this.ApplyBoardSizeChanges(_boardFrameView, size, padding);

			if (_fireSystem.IsAvailable)
			{
				_magicFireBoardFrame = PrefabLoader.CreateGameObject(_magicFireBoardFramePrefab.asset, _boardFrameParentGameObject, new Vector3(0, 0, 0));
				_magicFireBoardFrame.name = "MagicFireBoardFrameView";
				_magicFireBoardFrame.SetActive(false);
				this.ApplyBoardSizeChanges(_magicFireBoardFrame, size, padding);
			}

			_fadeOutBoardOverlay = PrefabLoader.CreateGameObject(_fadeOutBackgroundOverlay.asset, _boardFrameParentGameObject);
			_fadeOutBoardOverlay.name = "FadedOutShadeOverlay";
			_fadeOutBoardOverlay.SetActive(false);
			this.ApplyBoardSizeChanges(_fadeOutBoardOverlay, size, Vector3.zero);
			// The overlay's local scale is reset to one so that only the sprite renderer size
			// decides its extent.
			_fadeOutBoardOverlay.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Sets the renderer size to the board size plus padding and centres the object on the
		/// cells. For a 7 by 8 board with 1.3 padding, the size becomes 8.3 by 9.3 and the position
		/// becomes (3, 3.5), the midpoint of cell coordinates 0 to 6 and 0 to 7.
		/// </summary>
		private void ApplyBoardSizeChanges(GameObject target, IntVector2 size, Vector3 padding)
		{
			var frameRenderer = target.GetComponent<SpriteRenderer>();
			frameRenderer.size = new Vector3(size.x, size.y, 0) + padding;

			target.transform.localPosition = new Vector3(0.5f * (size.x - 1), 0.5f * (size.y - 1), 0);
		}

		public void OnMagicFireModeStarted()
		{
			_magicFireBoardFrame.SetActive(true);
		}

		public void OnMagicFireModeEnded(float duration)
		{
			_magicFireBoardFrame.SetActive(false);
		}

		public void OnShakeBoard(float duration)
		{
			// A shake that is still running is jumped to its end first. The new shake then starts
			// from that end position rather than from a point in the middle of the old shake.
			if (_shakeTweener != null && !_shakeTweener.IsComplete())
			{
				_shakeTweener.Complete(false);
			}

			// DOTween shake with strength 0.12, vibrato 10, randomness 45, no snapping and
			// fade-out, applied to the shared parent so the frames and the overlay shake as one.
			_shakeTweener = _boardFrameParentGameObject.transform.DOShakePosition(duration, 0.12f, 10, 45f, false, true);
		}

		public void OnEnableFadedOutBackgroundOverlay(bool enable)
		{
			_fadeOutBoardOverlay.SetActive(enable);
		}
	}
}
