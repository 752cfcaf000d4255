/*
 * Implements IFunnelTracking with every method empty, so intro, login, feature, free-gift,
 * tutorial-tap and round events sent to it are accepted and dropped without side effects.
 */
namespace Alsanor.DiamondDash.Services.GameTracking
{
    public class DummyFunnelTracking : IFunnelTracking
    {
        public DummyFunnelTracking()
        {
            
        }
        public void Initialize()
        {
        }

        public void TrackIntroWelcomeScreen()
        {
        }

        public void TrackIntroLogin()
        {
        }

        public void TrackFeatureOpened(string featureName)
        {
        }

        public void TrackFreeGiftBoost()
        {
        }

        public void TrackIntroIngameTutorialTap(int tapNumber)
        {
        }

        public void TrackStartRound()
        {
        }

        public void TrackEndRound()
        {
        }
    }
}
