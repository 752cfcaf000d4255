/*
 * Fades out the loading screen once Dismiss has been called from anywhere. Update polls a static
 * flag and starts a 0.8-second fade on unscaled time. When the fade completes, the screen reports
 * the launch as finished, destroys itself and unloads unused assets.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash
{
    public class SplashScreen : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;

        /// <summary>
        /// These flags are static so Dismiss works without an instance reference, and Hiding makes
        /// the fade start only once.
        /// </summary>
        private static bool Dismissed;
        private static bool Hiding;

        public static void Dismiss()
        {
            Dismissed = true;
        }

        private void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            if (Dismissed && !Hiding)
            {
                Hiding = true;
                RunHide();
            }
        }

        private void RunHide()
        {
            WooDebug.Log("Dismiss Loading screen");

            DOTween.Sequence()
                .SetRecyclable(true)
                .SetAutoKill(true)
                .SetUpdate(true)
                .Insert(0.0f, _canvasGroup.DOFade(0.0f, 0.8f))
                .OnComplete(Cleanup);
        }

        private void Cleanup()
        {
            var servies = DontEverDestroyServices.FindInstance();
            servies.trackingService.OnLaunchFinished();

            Destroy(gameObject);

            Resources.UnloadUnusedAssets();
        }
    }
}
