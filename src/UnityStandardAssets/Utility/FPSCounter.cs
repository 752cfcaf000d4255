using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.Utility
{
    /// <summary>
    /// Holds only display settings; these fields are initialised at construction or in Awake.
    /// </summary>
    public class FPSCounter : MonoBehaviour
    {
        const float fpsMeasurePeriod = 0.5f;
        private int m_FpsAccumulator = 0;
        private float m_FpsNextPeriod = 0;
        private int m_CurrentFps;
        const string display = "{0} FPS";
        private GUIStyle style = new GUIStyle();
        /// <summary>
        /// Placed relative to the screen height read when the component awakes.
        /// </summary>
        private Rect rect;

        private void Awake()
        {
            rect = new Rect(40, Screen.height - 35, 50, 20);
        }
    }
}
