/*
 * Declares funnel tracking calls for the intro, tutorial taps, opened features and round start and
 * end, plus a static flag.
 */
namespace Alsanor.DiamondDash.Services.GameTracking
{
    public interface IFunnelTracking
    {
        void Initialize();
        void TrackIntroWelcomeScreen();
        void TrackIntroLogin();
        void TrackFeatureOpened(string featureName);
        void TrackFreeGiftBoost();
        void TrackIntroIngameTutorialTap(int tapNumber);
        void TrackStartRound();
        void TrackEndRound();
    }

    public static class TrackingCallUtils
    {
        /// <summary>
        /// A public mutable static that starts false; a single value is shared by every caller in
        /// the process.
        /// </summary>
        public static bool IgnoreForAutomatedTesting = false;
    }
}
