/*
 * Holds a bomb gem's radius as an int.
 */
namespace PuzzleCore;

public struct BombGemComponent
{
    public int radius;
}
