/*
 * Works like DelayedAction, except that the Action takes an Entity argument.
 */
using System;

namespace PuzzleCore;

public struct DelayedEntityAction
{
    public float time;
    public Action<Entity> action;
}
