/*
 * Adds a null-safe check for entities whose type contains "GemGrower".
 */
namespace PuzzleCore
{
  public static class EntityGemGrowerExtensions
  {
    public static bool IsGemGrower(this Entity e)
    {
      return e != null && e.type != null && e.type.Contains("GemGrower");
    }
  }
}
