/*
 * Lists the ways a wheel spin can be obtained: free, by watching a video, or by spending gold.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

public enum SpinningWheelSpinningType
{
    FreeSpin,
    WatchVideo,
    SpendGold
}
