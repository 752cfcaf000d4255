/*
 * Holds a drop item's data: the Entity that spawned it and a spawning flag.
 */
namespace PuzzleCore;

public struct DropItemComponent
{
    public Entity spawnedBy;
    public bool spawning;
}
