/*
 * Gives the editor board view a required height two units taller than the grid.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PuzzleCore
{

	[RegisterAs(typeof(BoardView))]
	public class LevelEditorBoardView : BoardView
	{
		protected override float RequiredHeight { get { return grid.size.y + 2; } }
	}
}
