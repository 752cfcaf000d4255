/*
 * Enumerates blend modes; Normal is 0 and therefore the default value.
 */
namespace Spine;

public enum BlendMode
{
    Normal,
    Additive,
    Multiply,
    Screen
}
