/*
 * Feature that receives the in-game statistics tracker by injection and offers handlers for level
 * start and game end.
 */
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking {
    public class EoRProgressTracker : Feature {
        #region Injected Dependencies
        [Inject] IngameStatisticsTracker _ingameStatisticsTracker;
        #endregion Injected Dependencies

        public void OnLevelInitialized() {
        }

        public void OnGameHasFinished() {
        }
    }
}
