/*
 * True only for a non-null entity of type SwappableObjectiveRemover.
 */
namespace PuzzleCore
{
	public static class EntitySwappableObjectiveRemoverExtensions
	{
		public static bool IsSwappableObjectiveRemover(this Entity e)
		{
			return e != null && e.type == "SwappableObjectiveRemover";
		}
	}
}
