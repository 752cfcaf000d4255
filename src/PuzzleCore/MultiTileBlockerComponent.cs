/*
 * Links an entity to its MultiTileBlocker.Group.
 */
namespace PuzzleCore;

public struct MultiTileBlockerComponent
{
    public MultiTileBlocker.Group group;
}
