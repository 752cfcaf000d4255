/*
 * Holds the elapsed and delta times that IPromiseTimer passes to its WaitUntil and WaitWhile
 * predicates.
 */
namespace PuzzleCore
{
	public struct TimeData
	{
		public float elapsedTime;
		public float deltaTime;
	}
}
