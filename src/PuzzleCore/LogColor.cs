/*
 * Enumerates color choices for log output; Cyan is 0 and therefore the default value.
 */
namespace PuzzleCore;

public enum LogColor
{
    Cyan,
    Green,
    Red,
    Blue,
    Gray
}
