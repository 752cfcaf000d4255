/*
 * Plain result holder: a win flag and a move count.
 */
namespace PuzzleCore { 
	public class CoreGameResult {
		public bool didWin;
		public int moves;
	}
}
