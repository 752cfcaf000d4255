/*
 * Holds one flag that tells whether flames are spawning.
 */
namespace PuzzleCore;

public struct FlameSpawningComponent
{
    public bool spawning;
}
