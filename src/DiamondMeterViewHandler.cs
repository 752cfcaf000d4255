/*
 * Shows at most one of two diamond meter views, chosen by game mode, and forwards progress to
 * whichever is active. Configure must be called before UpdateProgress has any effect, since the
 * active view starts out null.
 */
using PuzzleCore;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash. CoreGame.Ingame.Diamonds
{
    public class DiamondMeterViewHandler : View
    {
        [SerializeField] private DefaultDiamondMeterView _defaultDiamondMeterView;
        [SerializeField] private DefaultDiamondMeterView _goldDiamondMeterView;
        public BaseDiamondMeterView CurrentActiveView { get; private set; }

        public void Configure(bool available, GameMode mode)
        {
            if(available)
            {

                switch(mode)
                {
                    // Only DiamondsAsGold selects the gold meter; every other mode uses the
                    // default one.
                    case GameMode.DiamondsAsGold:
                        SetActiveView(_goldDiamondMeterView);
                        break;
                    default:
                        SetActiveView(_defaultDiamondMeterView);
                        break;
                }
            } else
            {
                // When unavailable, both meters are hidden and the active view is cleared, which
                // turns UpdateProgress into a no-op.
                SetActiveView(null);
            }
        }

        public void UpdateProgress(float progress)
        {
            if (CurrentActiveView != null)
            {
                CurrentActiveView.UpdateProgress(progress);
            }
        }

        private void SetActiveView(BaseDiamondMeterView view)
        {
            // Each meter is active exactly when it is the chosen reference; a field left empty in
            // the inspector is skipped.
            if (_defaultDiamondMeterView != null)
            {
                _defaultDiamondMeterView.gameObject.SetActive(_defaultDiamondMeterView == view);
            }
            if (_goldDiamondMeterView != null)
            {
                _goldDiamondMeterView.gameObject.SetActive(_goldDiamondMeterView == view);
            }
            CurrentActiveView = view;
        }
    }
}
