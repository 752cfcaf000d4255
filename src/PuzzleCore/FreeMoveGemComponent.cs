/*
 * Holds an integer amount for a free-move gem.
 */
namespace PuzzleCore;

public struct FreeMoveGemComponent
{
    public int amount;
}
