/*
 * Holds line gem settings: vertical and horizontal flags plus the number of extra lines to each
 * side.
 */
namespace PuzzleCore;

public struct LineGemComponent
{
    public bool vertical;
    public bool horizontal;
    public int additionalLinesToEachSide;
}
