/*
 * Holds a gem grower's EntityColor; a default instance carries Random (0).
 */
namespace PuzzleCore;

public struct GemGrowerComponent
{
    public EntityColor color;
}
