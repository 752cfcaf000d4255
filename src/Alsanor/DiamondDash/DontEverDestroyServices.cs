/*
 * Holds references to long-lived services and the UI camera on a GameObject that survives scene
 * loads, and lets other code find that object.
 */
using UnityEngine;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash
{
    public class DontEverDestroyServices : MonoBehaviour
    {
        public TrackingService trackingService;
        public IInterstitialAdsService interstitialAdsService;
        public IAPController iapController;
        public IAPModel iapModel;
        public AdjustService AdjustService;
        public LifeRefillManager LifeRefillManager;
        public Camera UiCamera;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Searches the active objects of this type and returns the first one found, or null when
        /// there is none.
        /// </summary>
        public static DontEverDestroyServices FindInstance()
        {
            return FindObjectOfType<DontEverDestroyServices>();
        }
    }
}
