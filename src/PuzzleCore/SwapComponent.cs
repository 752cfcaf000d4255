/*
 * Holds swap state: an active flag, the from cell, an originator flag and the partner Entity.
 */
namespace PuzzleCore;

public struct SwapComponent
{
    public bool active;
    public IntVector2 from;
    public bool originator;
    public Entity partner;
}
