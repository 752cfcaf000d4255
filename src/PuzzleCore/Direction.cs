/*
 * Lists four directions plus None, which is 0 and therefore the default value.
 */
namespace PuzzleCore
{
	public enum Direction
	{
		None,
		Left,
		Right,
		Up,
		Down
	}
}
