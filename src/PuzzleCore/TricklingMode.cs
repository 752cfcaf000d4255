/*
 * Selects how trickling is resolved: by spawner or by swipe direction.
 */
namespace PuzzleCore;

public enum TricklingMode
{
    resolveSpawner,
    swipeDirection
}
