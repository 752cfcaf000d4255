/*
 * Distinguishes the wooden wheel from the diamond wheel.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

public enum WheelType
{
    WoodenWheel,
    DiamondWheel
}
