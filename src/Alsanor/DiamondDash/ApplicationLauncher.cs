/*
 * Boots the game: Awake reports loading progress, builds the shared services and stores them on
 * the dontEverDestroy holder, and Start then authenticates and loads the Application scene.
 * Because Unity runs Awake before Start, every service exists before authentication and the scene
 * load begin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Migration;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using Alsanor.Services;


namespace Alsanor.DiamondDash
{
    public class ApplicationLauncher : MonoBehaviour
    {
        public DontEverDestroyServices dontEverDestroy;

        private void Awake()
        {
            WebGLBridge.ProgressSet(0.75f);
            // Created before the other setup steps so its launch performance tracker is set up
            // first; the same instance is then handed to the holder below.
            var trackingService = new TrackingService();
            trackingService.SetupLaunchPerformanceTracker();

            ErrorService.Instance.Init();
            ScreenFormatDetectionHelper.SetupScreenOrientation();
            NativeClientMigration.Migrate();
            SBS.Init(SbsEnvironment.GameId);

            dontEverDestroy.trackingService = trackingService;
            dontEverDestroy.trackingService.Initialize();
            dontEverDestroy.interstitialAdsService = new InterstitialAdsService();
            LocalizationService.Instance.Initialize();

            dontEverDestroy.iapModel = new IAPModel();
            dontEverDestroy.iapController = new IAPController();

            dontEverDestroy.LifeRefillManager = new Services.LifeRefillManager();
        }

        private void Start()
        {
            SbsService.Authenticate();

            StartCoroutine(LoadApplicationRoutine());
        }

        private IEnumerator LoadApplicationRoutine()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            UnityEngine.Application.targetFrameRate = 60;

            WooDebug.Log("Load Application");
            // Additive mode keeps this scene loaded next to Application, and the coroutine resumes
            // only after the async load completes.
            yield return SceneManager.LoadSceneAsync("Application", LoadSceneMode.Additive);
        }
    }
}
