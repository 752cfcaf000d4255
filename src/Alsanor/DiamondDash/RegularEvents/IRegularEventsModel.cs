/*
 * Exposes all regular events or only the active ones, an IsInitialized flag beside Initialize, a
 * backend refresh run as a Unity coroutine, and claiming a reward locally.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.RegularEvents.Enum;

namespace Alsanor.DiamondDash.RegularEvents
{
    public interface IRegularEventsModel
    {
        void Initialize();
        bool IsInitialized { get; }
        List<RegularEventModel> GetActiveEvents();
        bool IsEventActive(RegularEventType eventType);
        bool HasUnhandledEvents();
        List<RegularEventModel> GetAllEvents();
        Coroutine RefreshFromBackend();
        void ClaimRewardLocal(RegularEventModel eventModel);
    }
}
