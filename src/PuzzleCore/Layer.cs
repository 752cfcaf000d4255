/*
 * Enumerates the layers an entity can occupy; Field is 0 and therefore the default value.
 */
namespace PuzzleCore;

public enum Layer
{
    Field,
    Item,
    Cover,
    Flying
}
