namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

public interface ISpinningWheelDiamondInventory : ISpinningWheelInventory
{
}
