/*
 * Holds a single flag that marks a color remover as targetable.
 */
namespace PuzzleCore;

public struct ColorRemoverComponent
{
    public bool targetable;
}
