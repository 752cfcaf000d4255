namespace PuzzleCore
{
	/// <summary>
	/// A controller that takes part in the game's events: Events calls its On... handlers. A feature
	/// is in the game when the Injector holds it (Injector.EventsHas); [RequiresFeatures] names the
	/// features it needs beside it.
	/// </summary>
	public abstract class Feature : Controller
	{
	}
}
