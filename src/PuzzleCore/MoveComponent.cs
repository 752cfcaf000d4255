/*
 * Holds per-entity movement state from a Vector2 origin to an IntVector2 target, with time and
 * duration, delay and waiting fields, and a synced Entity.
 */
using UnityEngine;

namespace PuzzleCore;

public struct MoveComponent
{
    public bool active;
    public Vector2 origin;
    public IntVector2 target;
    public float time;
    public bool approaching;
    public float duration;
    public float delayTime;
    public float delay;
    public bool isWaiting;
    public Entity syncedEntity;
}
