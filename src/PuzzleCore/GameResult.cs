/*
 * Gives the outcome of a game: None, Won or OutOfMoves, with None at 0.
 */
namespace PuzzleCore
{
	public enum GameResult
	{
		None,
		Won,
		OutOfMoves
	}
}
