/*
 * Tilts the wheel's pointer as pegs pass it. The caller feeds each frame's angle change and the
 * absolute wheel angle to ApplyOffset. The change accumulates as an offset from the centre of the
 * current slice, and a three-state machine tilts the pointer in proportion once that offset nears
 * a slice edge. When the offset goes past the tilt range, or back inside it, the pointer returns
 * to rest and the offset is re-derived from the absolute angle. The tween and tick sound happen
 * only when the peg has fully passed.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    public class WheelSnapperHelper
    {
        private const float SNAP_TWEEEN_DURATION = 0.1f;

        private enum State
        {
            Idle,
            TiltLeft,
            TiltRight
        }

        private State _state;
        private float _segmentOffsetAngle;
        private float _wheelAngle;
        private float _tilt;
        private WheelType _wheelType;

        private readonly float _leftTiltStart;
        private readonly float _leftTiltMax;
        private readonly float _rightTiltStart;
        private readonly float _rightTiltMax;
        private readonly float _maxTiltAngle;
        private readonly float _sliceSize;

        private readonly Transform _snapperTransform;

        bool _isAudioEnabled = true;

        /// <summary>
        /// Example: 8 slices with thickness 5 and length 10 give 45-degree slices, tilting right
        /// between 17.5 and 27.5 and left between -17.5 and -27.5.
        /// </summary>
        public WheelSnapperHelper(Transform snapperTransform, int numSlices, float snapperThickness, float snapperLength, float maxTiltAngle)
        {
            _snapperTransform = snapperTransform;
            _state = State.Idle;
            _segmentOffsetAngle = 0;
            _wheelAngle = 0;
            _tilt = 0;
            _maxTiltAngle = maxTiltAngle;
            _sliceSize = 360f / numSlices;
            _leftTiltStart = -_sliceSize / 2 + snapperThickness;
            _leftTiltMax = _leftTiltStart - snapperLength;
            _rightTiltStart = _sliceSize / 2 - snapperThickness;
            _rightTiltMax = _rightTiltStart + snapperLength;
        }

        public WheelType WheelType
        {
            get { return _wheelType; }
            set { _wheelType = value; }
        }

        /// <summary>
        /// The offset is accumulated, while the angle is stored only for re-deriving the offset on
        /// a reset.
        /// </summary>
        public void ApplyOffset(float offset, float angle)
        {
            _segmentOffsetAngle += offset;
            _wheelAngle = angle;

            switch (_state)
            {
                case State.Idle:
                default:
                    UpdateIdle();
                    break;
                case State.TiltLeft:
                    UpdateTiltLeft();
                    break;
                case State.TiltRight:
                    UpdateTiltRight();
                    break;
            }
        }

        public void SetAudioEnabled( bool isAudioEnabled )
        {
            _isAudioEnabled = isAudioEnabled;
        }

        public float GetTilt()
        {
            return _tilt;
        }

        private void UpdateIdle()
        {
            if (_segmentOffsetAngle > _rightTiltStart)
            {
                EnterTiltRight();
            }
            else if (_segmentOffsetAngle < _leftTiltStart)
            {
                EnterTiltLeft();
            }
        }

        private void UpdateTiltRight()
        {
            // Past the max, the peg has cleared the pointer, so this is a hard reset with tween
            // and tick. Dropping back below the start means the wheel turned back, so this is a
            // soft reset with no sound.
            if (_segmentOffsetAngle > _rightTiltMax)
            {
                ResetTiltToIdle(false);
            }
            else if (_segmentOffsetAngle < _rightTiltStart)
            {
                ResetTiltToIdle(true);
            }
            else
            {
                // With the example ranges, an offset of 22.5 gives tilt 0.5, rotating the pointer
                // to minus half the max tilt angle.
                SetTilt(Mathf.Clamp01(Mathf.Max(0, _segmentOffsetAngle - _rightTiltStart) / (_rightTiltMax - _rightTiltStart)));
            }
        }

        private void UpdateTiltLeft()
        {
            if (_segmentOffsetAngle < _leftTiltMax)
            {
                ResetTiltToIdle(false);
            }
            else if (_segmentOffsetAngle > _leftTiltStart)
            {
                ResetTiltToIdle(true);
            }
            else
            {
                // Both the numerator and the range are negative here, so an offset of -22.5 gives
                // 0.5 and the tilt becomes -0.5.
                SetTilt(-Mathf.Clamp01(Mathf.Min(0, _segmentOffsetAngle - _leftTiltStart) / (_leftTiltMax - _leftTiltStart)));
            }
        }

        private void EnterTiltRight()
        {
            _state = State.TiltRight;
            UpdateTiltRight();
        }

        private void EnterTiltLeft()
        {
            _state = State.TiltLeft;
            UpdateTiltLeft();
        }

        private void ResetTiltToIdle(bool isSoft)
        {
            SetTilt(0, !isSoft);

            if (_wheelAngle > 0)
            {
                // Wraps the wheel angle into the range around the slice centre. With 45-degree
                // slices, 100 gives 10 and -100 gives -10, since the C# remainder keeps the
                // dividend's sign.
                _segmentOffsetAngle = (_wheelAngle + _sliceSize / 2) % _sliceSize - _sliceSize / 2;
            }
            else if (_wheelAngle < 0)
            {
                _segmentOffsetAngle = (_wheelAngle - _sliceSize / 2) % _sliceSize + _sliceSize / 2;
            }
            else
            {
                _segmentOffsetAngle = 0;
            }

            if (!isSoft)
            {
                PlayTickSound();
            }

            _state = State.Idle;
            // Checking idle straight away lets an offset already beyond the opposite edge start a
            // new tilt in the same call.
            UpdateIdle();
        }

        private void SetTilt(float tilt, bool useTween = false)
        {
            if (useTween)
            {
                // SetUpdate(true) runs the tween on unscaled time, so the snap still plays when
                // the time scale is zero.
                _snapperTransform.DORotate(new Vector3(0, 0, -_maxTiltAngle * tilt), SNAP_TWEEEN_DURATION).SetRecyclable(true).SetUpdate(true);
            }
            else
            {
                // Kills any running snap tween so it cannot overwrite the rotation set directly.
                _snapperTransform.DOKill();
                _snapperTransform.rotation = Quaternion.Euler(0, 0, -_maxTiltAngle * tilt);
            }
            _tilt = tilt;
        }

        private void PlayTickSound()
        {
            if ( _isAudioEnabled )
            {
                if (WheelType == WheelType.WoodenWheel)
                {
                    AudioManager.PlayOneShot(AudioManager.AvailableSounds.WoodWheelKlack);
                }
                else if (WheelType == WheelType.DiamondWheel)
                {
                    AudioManager.PlayOneShot(AudioManager.AvailableSounds.DiamondWheelKlack);
                }
            }
           
        }
    }
}
