/*
 * Keeps a single persistent EventSystem and sets its drag threshold to about 0.12 inch, converted
 * to pixels from the screen DPI. The first instance to wake wins, and later ones destroy their own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alsanor.DiamondDash
{
    public class EventSystemPixelThresholdFromDpi : MonoBehaviour
    {
        private const float DRAG_THRESHOLD_INCHES = 0.12f;
        private static EventSystemPixelThresholdFromDpi _instance;

        public EventSystem eventSystem;

        private void Awake()
        {
            if (_instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            _instance = this;
            // Detached from its parent because DontDestroyOnLoad only works on root objects.
            transform.parent = null;
            DontDestroyOnLoad(gameObject);
            eventSystem.gameObject.SetActive(true);

            int hdpi = 240;
            // Screen.dpi is 0 when Unity cannot determine it, so 240 is used instead. The cast
            // truncates, so 0.12 * 240 = 28.8 gives 28 pixels, and 480 dpi gives 57.6, that is 57.
            float dpi = Screen.dpi == 0 ? hdpi : Screen.dpi;
            eventSystem.pixelDragThreshold = (int)(DRAG_THRESHOLD_INCHES * dpi);
        }
    }
}
