/*
 * Defines entity colors with explicit values; None is -1 and Random is 0, so a default EntityColor
 * is Random, not None.
 */
using System;

namespace PuzzleCore;

public enum EntityColor
{
    None = -1,
    Random = 0,
    Red = 1,
    Green = 2,
    Blue = 3,
    Yellow = 4,
    Purple = 5
}
