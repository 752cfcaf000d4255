/*
 * Declares achievement authentication, with its bool result delivered through AuthenticateSignal.
 * It also covers unlocking and incrementing achievements by Achievement.Type, and a native
 * achievement UI with its own availability check.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.Achievements
{
    public interface IAchievementManager
    {
        Signal<bool> AuthenticateSignal { get; }
        Signal<bool, Achievement.Type> AchievementUnlockedSignal { get; }

        void Initialize();
        void Authenticate();
        bool IsAuthenticated();
        void ShowNativeAchievementUi();
        bool IsNativeUiAvaiable();
        void UnlockAchievement(Achievement.Type type);
        void IncrementAchievement(Achievement.Type type, int progression);
    }
}
