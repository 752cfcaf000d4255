namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

/// <summary>
/// The diamond wheel's inventory: the shared counters, with nothing of its own.
/// </summary>
public interface ISpinningWheelDiamondInventory : ISpinningWheelInventory
{
}
