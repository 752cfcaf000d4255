/*
 * Awake loads and instantiates the "Engine" resource prefab only when no Engine exists yet, so
 * repeated creators add no duplicates; EnginePrefs holds serializable engine settings.
 */
using System;
using UnityEngine;

namespace PuzzleCore
{
    public class CreateEngine : MonoBehaviour
    {
        private void Awake()
        {
            if (!FindObjectOfType<Engine>())
            {
                Instantiate(Resources.Load<GameObject>("Engine"));
            }
        }
    }

    [Serializable]
    public class EnginePrefs
    {
        public string playbackPath;
        public float fastforwardTo;
        public bool recordMode = true;
        public float timeScale = 1;
    }
}
