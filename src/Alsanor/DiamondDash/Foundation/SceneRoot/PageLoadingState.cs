/*
 * Tracks page loading in three steps: not loaded, loading, loaded.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.Foundation.SceneRoot;

public enum PageLoadingState
{
    NotLoaded,
    Loading,
    Loaded
}
