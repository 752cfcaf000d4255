/*
 * Defines a flag set of gem colors, one bit each from 2 to 0x20, with no zero member; combinations
 * sum the bits, e.g. 0x2A = Yellow 2 + Blue 8 + Red 0x20.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alsanor.DiamondDash.CoreGame;

[Flags]
public enum IngameUsedGemColors
{
    Yellow = 2,
    Green = 4,
    Blue = 8,
    Purple = 0x10,
    Red = 0x20,
    YellowBlueRed = 0x2A,            // 101010
    YellowBluePurpleRed = 0x3A,      // 111010
    All = 0x3E                       // 111110
}
