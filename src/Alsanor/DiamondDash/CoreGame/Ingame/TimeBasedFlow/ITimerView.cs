/*
 * Defines the timer display contract: Init takes availability and IngameTimeInfo, time updates
 * arrive as whole seconds or as precise floats, and pause state is set separately.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;

namespace Alsanor.DiamondDash.CoreGame.Ingame.TimeBasedFlow;

public interface ITimerView
{
    void Init(bool available, IngameTimeInfo timeInfo);
    void UpdateTimeRounded(int timeInSeconds);
    void UpdateTimePrecise(float time);
    void GamePaused(bool value);
}
