using DG.Tweening;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score {
    public class GoldBarScoreView : BaseScoreView {

        #region Serialized members
        [SerializeField] RectTransform _goldBarCenterPos;
        #endregion Serialized members

        #region Internal members
        Sequence _goldBarSequence;
        #endregion Internal members

        #region BaseScoreView Implementation

        /// <summary>
        /// Step size of 1, so the displayed count moves in single units.
        /// </summary>
        protected override int Stepping {
            get {
                return 1;
            }
        }

        /// <summary>
        /// Falls back to the base target when no gold bar anchor is assigned, so callers always get
        /// a position.
        /// </summary>
        public override Vector3 GetAnimationTargetPosition() {
            if (_goldBarCenterPos != null) {
                // Rect center is in local space; TransformPoint converts it to the world position
                // used as the animation target.
                return _goldBarCenterPos.TransformPoint(_goldBarCenterPos.rect.center);
            } else {
                return base.GetAnimationTargetPosition();
            }
        }

        protected override void SetScoreAnimated(int score) {
            base.SetScore(score);
            // Completing the running jump first snaps the bar back to its start, so the new jump
            // begins from the resting position instead of mid-air drift.
            if (_goldBarSequence != null) { _goldBarSequence.Complete(); }
            // Jumps in place twice over one second with a height of a quarter of the bar height.
            // Skipped when no anchor is assigned, matching the null check used above.
            if (_goldBarCenterPos != null) {
                _goldBarSequence = _goldBarCenterPos.DOLocalJump(_goldBarCenterPos.localPosition,
                                                                 _goldBarCenterPos.rect.height * 0.25f, 2, 1f);
            }
        }

        #endregion BaseScoreView Implementation
    }
}
