namespace PuzzleCore
{
	/// <summary>
	/// A piece of game logic that Injector creates once per game and fills through [Inject].
	/// </summary>
	public abstract class Controller
	{
	}
}
