/*
 * Feature with an injected in-game statistics tracker and handlers for when a level is initialized
 * and when the game finishes.
 */
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking
{
    public class EoRTrackingProgressTracker : Feature
    {
        #region Injected Dependencies
        [Inject] IngameStatisticsTracker _ingameStatisticsTracker;
        #endregion Injected Dependencies

        public void OnLevelInitialized()
        {
        }

        public void OnGameHasFinished()
        {
        }
    }
}
