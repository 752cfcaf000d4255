/*
 * Defines a single Pause method whose bool argument sets the paused state.
 */
namespace PuzzleCore
{
	public interface IPausable
	{
		void Pause(bool isPaused);
	}
}
