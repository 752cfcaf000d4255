/*
 * Tags an entity with an integer hidden shape id.
 */
namespace PuzzleCore;

public struct HiddenShapeComponent
{
    public int id;
}
