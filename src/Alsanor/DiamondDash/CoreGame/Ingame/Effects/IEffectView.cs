/*
 * Defines an effect view with a settable Action<GameObject> handler named for effect completion.
 */
using System;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects;

public interface IEffectView
{
    Action<GameObject> OnEffectFinishedHandler { get; set; }
}
