/*
 * Stores the float time at which an exploding blocker was last hit.
 */
namespace PuzzleCore;

public struct ExplodingBlockerComponent
{
    public float lastHitTime;
}
