/*
 * Sets Unity's target frame rate from the registered scene roots. Each time SceneRoot's registry
 * changes, the rate becomes 60 if any registered root type is IngameRoot or SpinningWheelRoot, and
 * 30 otherwise. Creating an instance adds the listener, so the rate is first set at the next
 * registry change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.Services
{
    public class FpsController
    {
        /// <summary>
        /// Matched by exact Type, so only these two root classes raise the rate.
        /// </summary>
        private static readonly HashSet<Type> HighFpsScenes = new HashSet<Type>
        {
            typeof(IngameRoot),
            typeof(SpinningWheelRoot),
        };

        private const int DefaultFps = 30;
        private const int HighFps = 60;

        public FpsController()
        {
            SceneRoot.RegistryChangedSignal.AddListener(OnRegistryChanged);
        }

        private static void OnRegistryChanged()
        {
            Dictionary<Type, SceneRoot>.KeyCollection initializedScenes = SceneRoot.GetRegisteredTypes();

            foreach (Type registeredSceneType in initializedScenes)
            {
                if (HighFpsScenes.Contains(registeredSceneType))
                {
                    UnityEngine.Application.targetFrameRate = HighFps;
                    // One high-FPS scene is enough; the rest of the registry is not checked.
                    return;
                }
            }

            UnityEngine.Application.targetFrameRate = DefaultFps;
        }
    }
}
