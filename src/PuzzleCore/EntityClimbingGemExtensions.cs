/*
 * Extension method testing for a non-null entity of type "ClimbingGem".
 */
namespace PuzzleCore {
    public static class EntityClimbingGemExtensions
    {
        public static bool IsClimbingGem(this Entity e) 
        {
            return e != null && e.type == "ClimbingGem";
        }
    }
}
