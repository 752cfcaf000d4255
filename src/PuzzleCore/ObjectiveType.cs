/*
 * String constants for objective types; CookedGem marks gems cooked by flames.
 */
namespace PuzzleCore {
    public class ObjectiveType
    {
		public const string HeatFieldHeated = "HeatFieldHeated";
		public const string CookedGem = "CookedGem";
    }
}
