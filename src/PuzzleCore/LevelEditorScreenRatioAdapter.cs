/*
 * Keeps the editor layout fitting when the screen aspect ratio moves away from the canvas
 * reference ratio. Each frame, a change of ratio moves the brush group panel, resizes the brushes
 * area and starts a coroutine that moves the board beside the panel once a level is loaded.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
	public class LevelEditorScreenRatioAdapter : View
	{
		[Inject] private Round round;
		[SerializeField] private  RectTransform brushGroupPanel;
		[SerializeField] private RectTransform brushes;
		[SerializeField] private BoardView boardView;
		[SerializeField] CanvasScaler canvasScaler;

		private RectTransform canvasRect;

		private float ratio;

		private void Start()
		{
			ratio = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;
			canvasRect = canvasScaler.GetComponent<RectTransform>();
		}

		private void Update ()
		{
			var currentRatio = (float)Screen.width / Screen.height;

			if (ratio != currentRatio)
			{
				// The canvas height gained by the new ratio. For example, a height of 1080 with a
				// 16:9 reference on a 4:3 screen gives 1080 - 1080 * 0.75 = 270.
				float gainedPoints = canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * ( currentRatio / ratio));

				MoveAnchoredPositionVertically(brushGroupPanel, gainedPoints);

				brushes.sizeDelta = new Vector2(brushes.sizeDelta.x, brushes.sizeDelta.y + gainedPoints);

				ratio = currentRatio;

				StartCoroutine(MoveBoardViewRoutine());
			}
		}

		private IEnumerator MoveBoardViewRoutine()
		{
			yield return null;
			while (round.currentLevel == null)
			{
				yield return null;
			}

			Vector3 boardPos = boardView.transform.position;
			// The panel width plus a 100-unit margin is in reference units, so it is scaled to
			// screen pixels through the reference width.
			Vector2 screenPoint = new Vector2(Screen.width * ((brushGroupPanel.rect.width + 100) / canvasScaler.referenceResolution.x), 0);
			var pos = boardView.boardCamera.ScreenToWorldPoint(screenPoint);
		
			boardPos.Set(pos.x, boardPos.y, boardPos.z);
			// The position was read before ScaleAndCenterBoard ran, so only the new x is kept and
			// the centred y and z are replaced by the earlier ones.
			boardView.ScaleAndCenterBoard();
			boardView.transform.position = boardPos;
		}

		private void MoveAnchoredPositionVertically(RectTransform rectTransform, float gainedPoints)
		{
			var anchorPos = rectTransform.anchoredPosition;
			anchorPos.y += gainedPoints;
			rectTransform.anchoredPosition = anchorPos;
		}
	}
}
