/*
 * Holds the float time of a frozen targeter's last movement.
 */
namespace PuzzleCore;

public struct FrozenTargeterComponent
{
    public float timeOfLastMovment;
}
