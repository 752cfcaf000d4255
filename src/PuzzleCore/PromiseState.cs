/*
 * Enumerates promise lifecycle states; Pending is 0, so a default PromiseState is Pending.
 */
namespace PuzzleCore
{
	public enum PromiseState
	{
		Pending,
		Rejected,
		Resolved
	}
}
