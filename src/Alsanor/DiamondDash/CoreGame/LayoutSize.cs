/*
 * Enumerates board layout sizes: two fixed presets and Custom.
 */
namespace Alsanor.DiamondDash.CoreGame;

public enum LayoutSize
{
    SevenByEight,
    NineByTen,
    Custom
}
