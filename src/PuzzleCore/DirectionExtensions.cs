namespace PuzzleCore
{
	/// <summary>
	/// The board step of a direction: x grows to the right, y grows upwards.
	/// </summary>
	public static class DirectionExtensions
	{
		public static int DirToX(this Direction direction)
		{
			return direction == Direction.Left ? -1 : direction == Direction.Right ? 1 : 0;
		}

		public static int DirToY(this Direction direction)
		{
			return direction == Direction.Down ? -1 : direction == Direction.Up ? 1 : 0;
		}
	}
}
