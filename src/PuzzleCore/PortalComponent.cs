/*
 * Holds portal data: an id, the other Entity and a queued item Entity.
 */
namespace PuzzleCore;

public struct PortalComponent
{
    public int id;
    public Entity other;
    public Entity queuedItem;
}
