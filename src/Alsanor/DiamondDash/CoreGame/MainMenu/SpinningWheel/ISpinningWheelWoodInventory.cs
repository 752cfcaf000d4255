/*
 * Extends the wheel inventory with video and free-spin timing queries; GetNextFreeSpinTime may
 * return null, and GetNextRunningOutTimer also returns a description through an out string.
 */
using System;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

public interface ISpinningWheelWoodInventory : ISpinningWheelInventory
{
    bool CanWatchVideo();
    DateTime? GetNextFreeSpinTime();
    int GetVideosWatchedToday();
    DateTime GetNextVideosWatchedResetTime();
    DateTime GetNextRunningOutTimer(out string timerDescription);
}
