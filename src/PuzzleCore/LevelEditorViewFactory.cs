/*
 * Keeps the board view's local position across board recreation by the base factory, then raises
 * the board-view-created event.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
	public class LevelEditorViewFactory : ViewFactory
	{
		public override void CreateBoardView(IntVector2 size, Grid grid)
		{
			var localPos = boardView.transform.localPosition;
			base.CreateBoardView(size, grid);
			boardView.transform.localPosition = localPos;
			
			events.LevelEditorBoardViewCreated();
		}
	}
}
