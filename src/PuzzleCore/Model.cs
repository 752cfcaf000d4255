namespace PuzzleCore
{
	/// <summary>
	/// State that Injector creates once per game and hands to whoever asks for it.
	/// </summary>
	public abstract class Model
	{
	}
}
