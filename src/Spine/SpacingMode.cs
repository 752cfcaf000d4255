/*
 * Selects whether spacing is a length, a fixed value or a percent.
 */
namespace Spine;

public enum SpacingMode
{
    Length,
    Fixed,
    Percent
}
