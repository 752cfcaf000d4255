/*
 * Counts diamonds processed but not yet dissolved, resetting to zero in OnPostInit;
 * IsAnyDiamondActive reports whether that count is above zero.
 */
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds
{
    public class ActiveDiamondSystem : Feature
    {
        private int _diamondsActive;

        public void OnPostInit()
        {
            _diamondsActive = 0;
        }

        public void OnProcessDiamond(Entity item)
        {
            _diamondsActive++;
        }

        public void OnDiamondDissolved(SpawnDiamondsSystem.DiamondTypes type, Entity diamondEntity)
        {
            _diamondsActive--;
        }

        public bool IsAnyDiamondActive()
        {
            return _diamondsActive > 0;
        }

    }
}
