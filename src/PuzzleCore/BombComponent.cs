/*
 * Holds a bomb's radius as an int.
 */
namespace PuzzleCore;

public struct BombComponent
{
    public int radius;
}
