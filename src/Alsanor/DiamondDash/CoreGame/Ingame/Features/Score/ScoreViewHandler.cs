/*
 * Chooses which of four score views is shown for a game mode, and passes score updates and the
 * focus position through to that view. Configure must run first. Until then, or when score is off,
 * no view is current and updates are dropped.
 */
using UnityEngine;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.FrenzyCoin;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.GoldDust;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score {
    public class ScoreViewHandler : View {
        #region View reference
        [SerializeField] DefaultScoreView _defaultScoreView;
        [SerializeField] GoldBarScoreView _goldBarScoreView;
        [SerializeField] CoinScoreView _coinScoreView;
        [SerializeField] GoldDustScoreView _goldDustScoreView;
        #endregion View reference

        #region View state properties
        public BaseScoreView CurrentActiveScoreView { get; private set; }

        /// <summary>
        /// Falls back to the world origin when no view is active.
        /// </summary>
        public Vector3 UiFocusPosition {
            get {
                return CurrentActiveScoreView != null ? CurrentActiveScoreView.GetAnimationTargetPosition() : Vector3.zero;
            }
        }
        #endregion View state properties

        public void Configure(bool available, GameMode mode) {
            if (available) {
                // The mode-to-view mapping uses the same cases as the event choice in
                // ScoreSystem's SendScoreUpdateEvent.
                switch (mode) {
                    case GameMode.DiamondsAsGold:
                        SetScoreViewActive(_goldBarScoreView);
                        break;
                    case GameMode.GemsAsCoins:
                        SetScoreViewActive(_coinScoreView);
                        break;
                    case GameMode.CollectGoldDust:
                        SetScoreViewActive(_goldDustScoreView);
                        break;
                    default:
                        SetScoreViewActive(_defaultScoreView);
                        break;
                }
            } else {
                SetScoreViewActive(null);
            }
        }

        public void UpdateScore(int newScore) {
            if (CurrentActiveScoreView != null) { CurrentActiveScoreView.UpdateScore(newScore); }
        }

        /// <summary>
        /// Every child GameObject is deactivated first, not only the four views, and then only the
        /// chosen one is switched back on; with null, all children stay hidden.
        /// </summary>
        void SetScoreViewActive(BaseScoreView view) {
            for (int i = 0; i < gameObject.transform.childCount; i++) {
                gameObject.transform.GetChild(i).gameObject.SetActive(false);
            }

            CurrentActiveScoreView = view;
            if (CurrentActiveScoreView != null) { CurrentActiveScoreView.gameObject.SetActive(true); }
        }
    }
}
