/*
 * Enumerates the trigger kinds: swap, tap, destroyed, hitpoint and init.
 */
using UnityEngine;

namespace PuzzleCore;

public enum TriggerType
{
    Swap,
    Tap,
    Destroyed,
    Hitpoint,
    Init
}
