/*
 * Describes a game resource with an amount and an optional unlimited end date, each with its own
 * change Signal; ResourceType enumerates the resources, with None first.
 */
using System;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.GameResources;

public interface IResource
{
    int Amount { get; }
    Signal<int, int> AmountChanged { get; }
    DateTime? UnlimitedEndDate { get; }
    Signal<DateTime?> UnlimitedEndDateChanged { get; }
    bool IsUnlimited();
    bool HasEnough(int amount);
}

public enum ResourceType
{
    None,
    Live,
    Coins,
    Gold,
    Xp
}
