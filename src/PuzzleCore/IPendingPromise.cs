/*
 * Defines a promise that can be resolved with no value or, through IRejectable, rejected.
 */
namespace PuzzleCore
{
	public interface IPendingPromise : IRejectable
	{
		void Resolve();
	}
}
