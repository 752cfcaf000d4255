/*
 * Pairs an Action with a float time value.
 */
using System;

namespace PuzzleCore;

public struct DelayedAction
{
    public float time;
    public Action action;
}
