/*
 * Drives one spinning wheel screen, either the wooden or the diamond wheel, with the type chosen
 * in Setup. Pointer drags become angles around the wheel center, and Update turns them into an
 * angular velocity each frame. A fast enough release asks the SpinningWheelRoot for a spin, while
 * SpinToResult, called from outside, tweens the wheel onto a given slice. The snapper helper gets
 * every frame's angle change and, through its tilt, pushes back on a coasting wheel. Button state,
 * the dark background and the countdown timer are recomputed from the player's inventory whenever
 * IsInteractable is set, and once per second while idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    /// <summary>
    /// Implements the drag and pointer-down handlers so the event system forwards drags on this
    /// object; only one pointer id is tracked at a time.
    /// </summary>
    public class SpinningWheelController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        #region Setup
        /// <summary>
        /// Dispatched with the wheel type being left, not the one to switch to, when the
        /// change-wheel button is clicked.
        /// </summary>
        public Signal<WheelType>            requestWheelSwitchSignal = new Signal<WheelType>();

        private bool                        _isInteractable;
        /// <summary>
        /// Every assignment runs OnInteractionChanged, even when the value is unchanged, so
        /// assigning it refreshes the buttons and timer. Setup must have run first, because that
        /// refresh reads _gameFeatures and _mainPlayer.
        /// </summary>
        public bool                         IsInteractable
        {
            get { return _isInteractable;}
            set
            {
                _isInteractable = value;
                OnInteractionChanged();
            }
        }

        [SerializeField] private RectTransform                                  _wheelTransform;
        [SerializeField] private Transform                                      _snapperTransform;
        [SerializeField] private AnimationCurve                                 _easeOutAnimationCurve;
        /// <summary>
        /// Segment views in wheel order; segment i shows reward i, and segments without a reward
        /// are hidden.
        /// </summary>
        [SerializeField] private List<SpinningWheelSegmentBehaviour>            _wheelEntryList;
        [SerializeField] private ParticleSystem                                 _spinParticleSystem;
        [SerializeField] private SpinningWheelSpinButtonController              _spinButtonController;
        [SerializeField] private RewardSprites                                  _rewardSprites;
        [IgnoreReferenceCheck]
        [SerializeField] private CountdownTimerNew                              _countdownTimer;
        [IgnoreReferenceCheck]
        [SerializeField] private TextMeshProUGUI                                _countdownTimerDescriptionText;
        [SerializeField] private Button                                         _changeWheelButton;
        [SerializeField] private GameObject                                     _darkBackground;
        public         Button                                                   _closeButton;
        
        private WheelType                                                   _wheelType;
        /// <summary>
        /// Created in Start, so Setup copies the wheel type into it only if Start has already run;
        /// otherwise Start copies it.
        /// </summary>
        private WheelSnapperHelper                                          _snapper;

        private IMainPlayer                                                 _mainPlayer;
        private IVideoAdsService                                            _videoAdService;
        private IRegularEventsModel                                         _regularEventsModel;
        private CommandFactory                                              _commandFactory;
        private SpinningWheelRoot                                           _wheelRoot;
        private GameFeatures                                                _gameFeatures;

        /// <summary>
        /// Pairs segments and rewards by index: extra segments are deactivated and extra rewards
        /// are ignored, so 8 rewards on 10 segments leaves segments 8 and 9 hidden. The reward type
        /// is resolved through _regularEventsModel, so Setup must have run first.
        /// </summary>
        public void ConfigureWheelEntries(SpinningWheelRewards spinningWheelRewards)
        {
            for (int i = 0; i < _wheelEntryList.Count; i++)
            {
                if (i < spinningWheelRewards.WheelRewards.Count)
                {
                    SpinningWheelReward reward = spinningWheelRewards.WheelRewards[i];
                    int rewardValue = reward.GetRewardValue();
                    RewardType rewardType = reward.GetRewardType(_regularEventsModel);
                    Sprite rewardImage = _rewardSprites.GetRewardSpriteMapping(rewardType).RewardImage;

                    _wheelEntryList[i].Configure(rewardType, rewardValue, rewardImage, reward.Rarity, i);
                    _wheelEntryList[i].gameObject.SetActive(true);
                }
                else
                {
                    _wheelEntryList[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Builds a rect of the transform's world-scaled size, centered on its position. Example: a
        /// rect size of 100x50 with lossyScale 2 gives 200x100, and position (500,300) puts the
        /// corner at (400,250).
        /// </summary>
        public static Rect RectTransformToScreenSpace(RectTransform transform)
        {
            Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
            return new Rect((Vector2)transform.position - (size * 0.5f), size);
        }

        /// <summary>
        /// Stores the dependencies and the wheel type, then refreshes the spin button and the
        /// timer. The change-wheel button is only ever hidden here, when the other wheel's feature
        /// is locked; this method never shows it again.
        /// </summary>
        public void Setup(SpinningWheelRoot wheelRoot, WheelType type, IMainPlayer userData, 
            IVideoAdsService videoAdService, IRegularEventsModel regularEventsModel, CommandFactory commandFactory, GameFeatures gameFeatures)
        {
            _gameFeatures = gameFeatures;
            _wheelRoot = wheelRoot;

            _wheelType          = type;
            _mainPlayer        = userData;
            _videoAdService     = videoAdService;
            _regularEventsModel = regularEventsModel;
            _commandFactory     = commandFactory;

            // The countdown timer reference may be absent, hence the null checks here and in
            // UpdateCountdownTimerState.
            if (_countdownTimer != null)
            {
                _countdownTimer.gameObject.SetActive(false);
            }

            if (_snapper != null)
            {
                _snapper.WheelType = _wheelType;
            }
            
            _spinButtonController.Setup(this, type == WheelType.DiamondWheel ? 5 : 2);
            UpdateSpinButtonState();
            UpdateCountdownTimerState();
            
            var woodenWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
            var diamondWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);
            if (type == WheelType.WoodenWheel && !diamondWheelUnlocked)
            {
                // If only wooden wheel is available, we can hide the buttons.
                _changeWheelButton.gameObject.SetActive(false);
            }
            else if (type == WheelType.DiamondWheel && !woodenWheelUnlocked)
            {
                // Hide switch to wooden wheel if diamond wheel is the only active wheel.
                _changeWheelButton.gameObject.SetActive(false);
            }
        }
        #endregion

        #region SpinningWheel
        /// <summary>
        /// Exposes the spin button's gold icon as a target transform for other code.
        /// </summary>
        public Transform GetFlyToTransform()
        {
            return _spinButtonController.GoldIcon;
        }

        /// <summary>
        /// Converts the rect's local center to world space, so the result is the visual center even
        /// when the pivot is not centered.
        /// </summary>
        private Vector2 GetWheelCenterInWorldSpace()
        {
            return _wheelTransform.TransformPoint(_wheelTransform.rect.center);
        }

        private void Start()
        {
            float wheelAngle = _wheelTransform.eulerAngles.z;
            // Seeding the previous angle with the current one makes the first physics frame report
            // a zero delta to the snapper.
            _previousWheelAngle = wheelAngle;
            
            _snapper = new WheelSnapperHelper(_snapperTransform, SlicesCount, SnapperThickness, SnapperLength, SnapperMaxTilt);
            
            // avoid tic toc flood in apply offset
            _snapper.SetAudioEnabled(false);
            // A full 360 degree offset at the starting angle aligns the snapper with the wheel.
            // The half-slice shift, 18 degrees with 10 slices, is added wherever the snapper
            // receives an angle.
            _snapper.ApplyOffset(360.0f, wheelAngle + HalfSliceRadialSize);
            _snapper.SetAudioEnabled(true);
            
            _snapper.WheelType = _wheelType;
            _changeWheelButton.onClick.AddListener(OnChangeWheel);

            // We have no way to track the online video ads status in real time, so we are constantly checking it.
            StartCoroutine(UpdateView());
        }

        private void Update()
        {
            // Unscaled time keeps the wheel moving while Time.timeScale is zero.
            UpdateWheelPhysics(Time.unscaledDeltaTime);
        }

        /// <summary>
        /// Ignored while spinning or not interactable. A video spin hands off to the root and
        /// disables the button controller until AfterWatchVideo. Every other type requests a result
        /// with velocity -MinRadialVelocity, so button spins always start in the negative
        /// direction.
        /// </summary>
        public void OnSpinButtonClicked(SpinningWheelSpinningType type)
        {
            if (_isWheelRunning || !IsInteractable)
                return;
            
            if (type == SpinningWheelSpinningType.WatchVideo)
            {
                _spinButtonController.enabled = false;
                _wheelRoot.WatchVideo();
                return;
            }

            RequestSpinResult(type, -MinRadialVelocity);
        }

        /// <summary>
        /// Re-enables the button controller that OnSpinButtonClicked disabled, then refreshes the
        /// button and timer.
        /// </summary>
        public void AfterWatchVideo()
        {
            _spinButtonController.enabled = true;
            UpdateSpinButtonState();
            UpdateCountdownTimerState();
        }

        public bool IsSpinning()
        {
            return _isWheelRunning;
        }

        /// <summary>
        /// rewardIndex is not range-checked and must be a valid segment index.
        /// </summary>
        public Coroutine PlayFlashEntryAnimation(int rewardIndex)
        {
            return _wheelEntryList[rewardIndex].PlayFlashAnimation();
        }

        private void RequestSpinResult(SpinningWheelSpinningType type, float initialVelocity)
        {
            _wheelRoot.OnSpinRequested(_wheelType, type, initialVelocity);
        }

        /// <summary>
        /// Returns the coroutine so callers can yield on the spin; it finishes once the tween
        /// completes and _isWheelRunning is cleared.
        /// </summary>
        public Coroutine SpinToResult(int targetSlice, float initialVelocity)
        {
            return StartCoroutine(SpinToResultRoutine(targetSlice, initialVelocity));
        }

        /// <summary>
        /// Runs for as long as the object runs coroutines; each refresh is skipped during a spin or
        /// while not interactable.
        /// </summary>
        private IEnumerator UpdateView()
        {
            WaitForSeconds waitTime = new WaitForSeconds(1f);

            while (true)
            {
                yield return waitTime;
            
                if (IsSpinning() || !IsInteractable)
                    continue;
                
                UpdateSpinButtonState();
                UpdateCountdownTimerState();
            }
        }

        /// <summary>
        /// Picks the button type in priority order. It is Disabled while spinning or not
        /// interactable, then Normal when tickets remain. For the wooden wheel it is then
        /// WatchVideo if ads are unlocked, allowed, loaded and the device is online, and SpendGold
        /// otherwise. The diamond wheel never offers a video.
        /// </summary>
        private void UpdateSpinButtonState()
        {
            var isOnline = NetworkHelper.IsOnline();
            if (_isWheelRunning || !IsInteractable)
            {
                _spinButtonController.SetSpinState(SpinningWheelSpinButtonController.SpinButtonType.Disabled);
                // The dark background is hidden during a spin but shown when the wheel is merely
                // not interactable.
                _darkBackground.SetActive(!_isWheelRunning);
                return;
            }

            if (_wheelType == WheelType.DiamondWheel)
            {
                ISpinningWheelDiamondInventory diamondInventory = _mainPlayer.SpinningWheelDiamondInventory;
                bool hasDiamondWheelTickets = diamondInventory.GetSpinTickets() > 0;
                if (hasDiamondWheelTickets)
                {
                    _spinButtonController.SetSpinState(SpinningWheelSpinButtonController.SpinButtonType.Normal);
                    _darkBackground.SetActive(false);
                }
                else
                {
                    _spinButtonController.SetSpinState(SpinningWheelSpinButtonController.SpinButtonType.SpendGold);
                    _darkBackground.SetActive(true);
                }

                return;
            }
            
            ISpinningWheelWoodInventory wheelInventory = _mainPlayer.SpinningWheelWoodInventory;
            bool isVideoAdServiceReady = IsVideoAdServiceReady();
            bool hasTickets = wheelInventory.GetSpinTickets() > 0;
            if (hasTickets)
            {
                _spinButtonController.SetSpinState(SpinningWheelSpinButtonController.SpinButtonType.Normal);
                _darkBackground.SetActive(false);
                return;
            }

            if (_gameFeatures.IsUnlocked(GameFeature.VideoAds) &&
                wheelInventory.CanWatchVideo() &&
                isVideoAdServiceReady &&
                isOnline)
            {
                _spinButtonController.SetSpinState(SpinningWheelSpinButtonController.SpinButtonType.WatchVideo);
                _darkBackground.SetActive(true);
                return;
            }
            
            _spinButtonController.SetSpinState(SpinningWheelSpinButtonController.SpinButtonType.SpendGold);
            _darkBackground.SetActive(true);
        }

        /// <summary>
        /// Shows a countdown only for the wooden wheel, and only when no ticket or video spin is
        /// available right now. A running countdown is left alone rather than restarted. Nothing is
        /// shown when the inventory reports no future end time, such as DateTime.MinValue.
        /// </summary>
        private void UpdateCountdownTimerState()
        {
            if (_countdownTimer == null)
            {
                return;
            }
            if (_wheelType == WheelType.DiamondWheel)
            {
                return;
            }

            ISpinningWheelWoodInventory wheelInventory = _mainPlayer.SpinningWheelWoodInventory;
            bool hasTickets = wheelInventory.GetSpinTickets() > 0;
            bool isVideoAdServiceReady = IsVideoAdServiceReady();
            bool isOnline = NetworkHelper.IsOnline();
            // Despite its name, this is also true when tickets remain, so the timer is hidden
            // whenever any non-gold spin is possible.
            bool videoButtonActive = hasTickets || (wheelInventory.CanWatchVideo() && isVideoAdServiceReady && isOnline);
            
            if (videoButtonActive || IsSpinning() || !IsInteractable)
            {
                _countdownTimer.StopCounting();
                _countdownTimer.gameObject.SetActive(false);
                return;
            }
            // activeInHierarchy doubles as the "already counting" flag, because this class
            // activates the timer object only right before StartCounting.
            var isCountdownAlreadyRunning = _countdownTimer.gameObject.activeInHierarchy;
            if (isCountdownAlreadyRunning)
            {
                return;
            }
            string timerDescription;
            var endTime = wheelInventory.GetNextRunningOutTimer(out timerDescription);

            var isTimerActiveInGame = DateTime.UtcNow < endTime;
            if (!isTimerActiveInGame)
            {
                return;
            }

            _countdownTimer.gameObject.SetActive(true);

            var timeSpan = endTime - DateTime.UtcNow;
            _countdownTimerDescriptionText.text = timerDescription;
            // When the countdown ends, the timer check command runs; this controller re-reads the
            // inventory only on its next poll.
            _countdownTimer.StartCounting(timeSpan, () =>
            {
                _commandFactory.Get<SpinningWheelCheckTimersCommand>().Execute();
            });

            // An empty description, which the inventory returns when no timer applies, hides the
            // label.
            _countdownTimerDescriptionText.gameObject.SetActive(!string.IsNullOrEmpty(timerDescription));
        }

        /// <summary>
        /// Only OffersAvailable counts as ready; every other state leaves the wooden wheel on
        /// SpendGold.
        /// </summary>
        private bool IsVideoAdServiceReady()
        {
            VideoAdsService.State serviceState = _videoAdService.GetState();
            return serviceState == VideoAdsService.State.OffersAvailable;
        }

        private void OnChangeWheel()
        {
            requestWheelSwitchSignal.Dispatch(_wheelType);
        }

        /// <summary>
        /// Repeats the change-button hiding from Setup, then refreshes the button and timer.
        /// Because SpinToResultRoutine sets IsInteractable to false, this also disables the button
        /// and stops the countdown at the start of every spin.
        /// </summary>
        private void OnInteractionChanged()
        {
            var woodenWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
            var diamondWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);
            if (_wheelType == WheelType.WoodenWheel && !diamondWheelUnlocked)
            {
                // If only wooden wheel is available, we can hide the buttons.
                _changeWheelButton.gameObject.SetActive(false);
            }
            else if (_wheelType == WheelType.DiamondWheel && !woodenWheelUnlocked)
            {
                // Hide switch to wooden wheel if diamond wheel is the only active wheel.
                _changeWheelButton.gameObject.SetActive(false);
            }
            UpdateSpinButtonState();
            UpdateCountdownTimerState();
        }
        #endregion

        #region Wheel Drag Controls
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Allows only one drag at a time and needs tickets for the current wheel; the pointer
            // id is kept so that other touches are ignored.
            if (_isDragging || !HasSpinTickets) 
                return;
            
            _isDragging = true;
            _dragPointerId = eventData.pointerId;
            // Screen positions are mapped through the UI camera into world space, the same space
            // as GetWheelCenterInWorldSpace.
            StartWheelDrag(DontEverDestroyServices.FindInstance().UiCamera.ScreenToWorldPoint(eventData.position));
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_isDragging || eventData.pointerId != _dragPointerId || !HasSpinTickets) 
                return;
                
            UpdateWheelDrag(DontEverDestroyServices.FindInstance().UiCamera.ScreenToWorldPoint(eventData.position));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Tickets are not checked here, so a drag that started always ends.
            if (!_isDragging || eventData.pointerId != _dragPointerId)
                return;
                
            EndDrag();
        }

        /// <summary>
        /// A new press during a drag, for example a second finger, ends the current drag and may
        /// release the wheel into a spin.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (_isDragging) 
                EndDrag();
        }

        private void EndDrag()
        {
            _isDragging = false;
            StopWheelDrag();
        }

        /// <summary>
        /// Records the pointer's starting angle around the center, in degrees from Atan2, and
        /// clears velocity state so an earlier fling does not carry into the new drag.
        /// </summary>
        private void StartWheelDrag(Vector2 position)
        {
            if (_isWheelRunning || !IsInteractable) 
                return;

            _isAttachedToPointer = true;

            Vector2 wheelCenter = GetWheelCenterInWorldSpace();

            _currentDragAngle = Mathf.Atan2(position.y - wheelCenter.y, position.x - wheelCenter.x) * Mathf.Rad2Deg;
                
            _radialVelocity = 0;
            _averageVelocity = 0;
            _lastFrameDragDelta = 0;
        }
        
        /// <summary>
        /// Adds the change in pointer angle since the last call. UpdateWheelPhysics consumes and
        /// resets the sum once per frame, so several drag events in one frame add up.
        /// </summary>
        private void UpdateWheelDrag(Vector2 position)
        {
            if (_isWheelRunning || !IsInteractable) 
                return;

            Vector2 wheelCenter = GetWheelCenterInWorldSpace();
                
            float previousDragAngle = _currentDragAngle;

            _currentDragAngle = Mathf.Atan2(position.y - wheelCenter.y, position.x - wheelCenter.x) * Mathf.Rad2Deg;
                
            _lastFrameDragDelta += _currentDragAngle - previousDragAngle;
        }
        
        /// <summary>
        /// Outside a scripted spin, a released wheel decelerates and a held wheel takes its
        /// velocity from this frame's drag; the wheel then turns by velocity times frame time. The
        /// angle delta sent to the snapper is computed in every case, including during the tween,
        /// so the snapper also reacts to scripted spins.
        /// </summary>
        private void UpdateWheelPhysics(float frameTime)
        {
            if (!_isWheelRunning)
            {
                if (!_isAttachedToPointer)
                {
                    ApplyDeceleration();
                }
                else
                {
                    // Degrees this frame divided by frame time gives degrees per second: 3 degrees
                    // over 0.02 s is 150.
                    _radialVelocity = _lastFrameDragDelta / frameTime;
                    _lastFrameDragDelta = 0;

                    // while moving between two directions avg velocity receives abrupt drop
                    // this check is smoothing that and avg velocity will be readjusted faster 
                    // we need that so that user won't see feedback of previous velocity seconds after
                    // letting go of the wheel
                    
                    // this condition is the same as firstSign == 1 && _avgVelocity < _radialVelocity ||
                    // firstSign == -1 && _avgVelocity > _radialVelocity
                    if ((_radialVelocity > 0 && _radialVelocity > _averageVelocity) || 
                        (_radialVelocity < 0 && _radialVelocity < _averageVelocity))
                    {
                        _averageVelocity = _radialVelocity;
                    }
                    else
                    {
                        // Otherwise the average moves a tenth of the way toward the current
                        // velocity: an average of 100 and a velocity of 50 give (900 + 50) / 10 =
                        // 95.
                        _averageVelocity = (_averageVelocity * 9f + _radialVelocity) / 10f;   
                    }
                }

                _wheelTransform.Rotate(0, 0, _radialVelocity * frameTime);
            }

            float wheelAngle = _wheelTransform.eulerAngles.z;
            float wheelAngleDelta = wheelAngle - _previousWheelAngle;

            // Wraps the difference into -180..180 so crossing 0/360 does not read as a full turn:
            // going from 350 to 5 gives -345, which is corrected to 15.
            if (wheelAngleDelta > 180f)
            {
                wheelAngleDelta -= 360f;
            }
            else if (wheelAngleDelta < -180f)
            {
                wheelAngleDelta += 360f;
            }
            
            _snapper.ApplyOffset(wheelAngleDelta, wheelAngle + HalfSliceRadialSize);

            _previousWheelAngle = wheelAngle;
        }

        /// <summary>
        /// Each frame this divides the velocity by 1.15, so 60 becomes about 52.2. It then
        /// subtracts six times the snapper tilt, so a tilted snapper pushes the wheel back. Values
        /// below 1e-5 are zeroed so the wheel comes to rest.
        /// </summary>
        private void ApplyDeceleration()
        {
            _radialVelocity /= RadialVelocityDeceleration;
            _radialVelocity -= SnapperForceStrength * _snapper.GetTilt();

            if (Mathf.Abs(_radialVelocity) < 1e-5)
            {
                _radialVelocity = 0;
            }
        }

        /// <summary>
        /// On release, a smoothed speed of at least MinRadialVelocity, with tickets left, requests
        /// a free spin. The clamp then makes that velocity exactly +60 or -60, so only the fling
        /// direction is kept. Slower releases just coast under ApplyDeceleration.
        /// </summary>
        private void StopWheelDrag()
        {
            if (_isWheelRunning || !IsInteractable) 
                return;
            
            _isAttachedToPointer = false;
            if (Mathf.Abs(_averageVelocity) >= MinRadialVelocity && HasSpinTickets)
            {
                float initialVelocity = Mathf.Clamp(_averageVelocity, -MinRadialVelocity, MinRadialVelocity);
                RequestSpinResult(SpinningWheelSpinningType.FreeSpin, initialVelocity);
            }
        }

        /// <summary>
        /// Reads the inventory for the current wheel type, so drags need tickets for that specific
        /// wheel.
        /// </summary>
        private bool HasSpinTickets
        {
            get { return _mainPlayer.GetSpinningWheelInventory(_wheelType).GetSpinTickets() > 0; }
        }
        #endregion

        #region Spin Routine

        /// <summary>
        /// Marks the wheel as running and non-interactable, then tweens straight to a target angle.
        /// Only the sign of initialVelocity matters: positive adds four full turns and the random
        /// end offset, negative subtracts them.
        /// </summary>
        private IEnumerator SpinToResultRoutine(int targetSlice, float initialVelocity)
        {
            _isWheelRunning = true;
            IsInteractable = false;
            _radialVelocity = initialVelocity;

            _targetSlice = Mathf.Clamp(targetSlice, 0, SlicesCount);
            
            _spinParticleSystem.Stop();
            // Stop before Play restarts the effect even if it is still playing.
            _spinParticleSystem.Play(true);

            float targetAngle;
            if (_radialVelocity > 0)
            {
                // Example: slice 3, positive direction and a random offset of 0 give 3 * 36 + 1440
                // + 18 = 1566 degrees, which is slice 3's center after four extra turns. The
                // random offset, from -9 to 24, varies where on the slice the wheel stops.
                targetAngle = _targetSlice * SliceRadialSize + EaseOutRadialDistance + HalfSliceRadialSize + UnityEngine.Random.Range(EndPositionRangeMin, EndPositionRangeMax);
            }
            else
            {
                targetAngle = _targetSlice * SliceRadialSize - EaseOutRadialDistance + HalfSliceRadialSize - UnityEngine.Random.Range(EndPositionRangeMin, EndPositionRangeMax);
            }

            // Velocity is cleared so the wheel does not coast from the old speed once the tween
            // ends.
            _radialVelocity = 0;

            // FastBeyond360 lets the tween cover the full multi-turn angle, and SetUpdate(true)
            // makes it ignore Time.timeScale, like the unscaled physics.
            yield return _wheelTransform
                .DORotate(new Vector3(0, 0, targetAngle), EaseOutTime, RotateMode.FastBeyond360)
                .SetEase(_easeOutAnimationCurve)
                .SetUpdate(true)
                .WaitForCompletion();

            // Only the running flag is cleared; IsInteractable stays false until something assigns
            // it again.
            _isWheelRunning = false;
        }

        #endregion

        #region Timings

        /// <summary>
        /// Minimum release speed, in degrees per second, needed to start a spin; it is also the
        /// speed magnitude of button spins and fling spins.
        /// </summary>
        private const float MinRadialVelocity = 60;
        private const int SlicesCount = 10;
        private const float SliceRadialSize = 360f / SlicesCount;
        /// <summary>
        /// 18 degrees; it is added to snapper angles and to the target angle so the wheel aims at
        /// slice centers.
        /// </summary>
        private const float HalfSliceRadialSize = 360f / SlicesCount / 2f;
        private const float EaseOutTime = 7f;
        private const int EaseOutRounds = 4;
        /// <summary>
        /// Four full turns, 1440 degrees, added to or subtracted from every scripted spin.
        /// </summary>
        private const int EaseOutRadialDistance = 360 * EaseOutRounds;
        private const float SnapperMaxTilt = 31;
        private const float SnapperLength = 12;
        private const float SnapperThickness = 4;
        /// <summary>
        /// -9 degrees; together with EndPositionRangeMax it bounds the random end offset within a
        /// slice.
        /// </summary>
        private const float EndPositionRangeMin = -SnapperLength * 0.75f;
        private const float EndPositionRangeMax = 24f;
        private const float SnapperForceStrength = 6;
        private const float RadialVelocityDeceleration = 1.15f;
        #endregion

        #region Variables

        /// <summary>
        /// Starts at 12 degrees per second, so the wheel drifts briefly after loading until
        /// deceleration stops it.
        /// </summary>
        private float _radialVelocity = MinRadialVelocity * 0.2f;
        
        /// <summary>
        /// True from the start of a drag until release; while true, UpdateWheelPhysics takes
        /// velocity from the pointer instead of decelerating.
        /// </summary>
        private bool _isAttachedToPointer;
        /// <summary>
        /// True for the whole of SpinToResultRoutine; blocks drags, button spins and free physics
        /// rotation.
        /// </summary>
        private bool _isWheelRunning;
        private bool _isDragging;
        
        private int _targetSlice;
        private int _dragPointerId;
        
        private float _currentDragAngle;
        private float _lastFrameDragDelta;
        private float _averageVelocity;
        
        private float _previousWheelAngle;
        #endregion
    }
}
