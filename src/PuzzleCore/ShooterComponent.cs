/*
 * Holds shooter state: an int current point and an IntVector2 direction.
 */
namespace PuzzleCore;

public struct ShooterComponent
{
    public int currentPoint;
    public IntVector2 direction;
}
