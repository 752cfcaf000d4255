/*
 * Holds free boosts as counts per RewardType together with an availability flag, and grants them
 * through an IEnumerator that the caller steps as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.Services.FreeBoostsGranting
{
    public interface IFreeBoostsGrantingService
    {
        bool FreeBoostsAvailable { get; }
        Dictionary<RewardType, int> FreeBoosts { get; }

        void Initialize();

        IEnumerator GrantFreeBoosts();
    }
}
