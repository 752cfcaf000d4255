/*
 * Provides plain int get and set accessors for spin tickets, jackpots won and the jackpot bar
 * counter.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

public interface ISpinningWheelInventory
{
    int GetJackpotBarCounter();
    int GetJackpotsWonCounter();
    int GetSpinTickets();
    void SetSpinTickets(int spinTickets);
    void SetJackpotsWonCounter(int jackpotsWonCounter);
    void SetJackpotBarCounter(int value);
}
