/*
 * Plays frame-by-frame sprite animations on this object's Image, or on its SpriteRenderer when
 * there is no Image. Each set lists its sprites, a play mode, a duration per iteration, an
 * iteration limit and a loop delay. PlayAnimation looks up a set by index or name and starts
 * AnimateSprite. Each AnimateSprite run shows one frame and then starts a fresh copy of itself for
 * the next frame, storing the handle so that a new play request can stop the chain. Finite modes
 * stop after DefaultIterations and raise OnAnimationCompleted, while endless modes run until
 * another animation replaces them.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils
{
public class SpriteAnim : MonoBehaviour
    {
        public enum AnimationType
        {
            Forward,
            PingPong,
            EndlessForward,
            EndlessPingPong
        }

        /// <summary>
        /// Raised when a Forward or PingPong set reaches its iteration limit; it is not serialized,
        /// so it has to be subscribed in code.
        /// </summary>
        [NonSerialized]
        public Action OnAnimationCompleted;

        [SerializeField]
        private AnimSpriteSet[] _animationSets;

        /// <summary>
        /// When true, OnEnable plays the set at index 0 each time the component is enabled.
        /// </summary>
        [SerializeField]
        private bool _autoplay = true;

        /// <summary>
        /// Index of the next sprite to show. It is shared by all sets and reset to 0 whenever a
        /// play starts.
        /// </summary>
        private int _currentSpriteId;
        /// <summary>
        /// Handle of the most recently started frame coroutine, which PlayAnimationInternal stops
        /// before starting another.
        /// </summary>
        private Coroutine _internalAnimationCoroutine;

        private Image _targetImage;
        private SpriteRenderer _targetSpriteRenderer;

        // Unity Methods
        private void Awake()
        {
            _currentSpriteId = 0;

            _targetImage = GetComponent<Image> ();
            _targetSpriteRenderer = GetComponent<SpriteRenderer> ();
        }

        private void OnEnable()
        {
            if ( _autoplay )
            {
                PlayAnimation ( 0 );
            }
        }

        /// <summary>
        /// Clears the iteration counters of every set so finite animations can run their full count
        /// again; the stored directions of ping-pong sets are left unchanged.
        /// </summary>
        public void Reset()
        {
            foreach ( var anim in _animationSets )
            {
                anim.CurrentIterationCount = 0;
            }
        }

        /// <summary>
        /// Throws MissingFieldException when no set exists at the index. Iteration counts persist
        /// between plays, so without resetIterationCounter a Forward set that already finished
        /// stops again after its first frame.
        /// </summary>
        public Coroutine PlayAnimation ( int index, bool resetIterationCounter = false )
        {
            var animSet = FindAnimationSetByIndex ( index );
            if ( animSet != null )
            {
                if ( resetIterationCounter )
                {
                    animSet.CurrentIterationCount = 0;
                }

                return PlayAnimationInternal ( animSet );
            }
            throw new MissingFieldException ( "SpriteAnim", "Index:" + index );
        }

        /// <summary>
        /// Unlike the index overload, this one never resets the iteration counter; only Reset does
        /// that for sets played by name.
        /// </summary>
        public Coroutine PlayAnimation ( string animName )
        {
            var animSet = FindAnimationSetByName ( animName );
            if ( animSet != null )
            {
                return PlayAnimationInternal ( animSet );
            }
            throw new MissingFieldException ( "SpriteAnim", animName );
        }

        /// <summary>
        /// Stopping the previous chain first keeps two animations from writing sprites at the same
        /// time. The sprite index restarts at 0, but a ping-pong set keeps the direction stored
        /// from its last play.
        /// </summary>
        private Coroutine PlayAnimationInternal ( AnimSpriteSet animSet )
        {
            if ( _internalAnimationCoroutine != null )
            {
                StopCoroutine ( _internalAnimationCoroutine );
            }

            _currentSpriteId = 0;
            _internalAnimationCoroutine = StartCoroutine ( AnimateSprite ( animSet ) );
            return _internalAnimationCoroutine;
        }

        private AnimSpriteSet FindAnimationSetByIndex ( int index )
        {
            if ( _animationSets == null || _animationSets.Length == 0 )
            {
                return null;
            }

            if ( _animationSets.Length <= index )
            {
                return null;
            }

            return _animationSets[ index ];
        }

        /// <summary>
        /// Returns the first set with a matching name, so when names are duplicated only the
        /// earliest set is reachable. Returns null if no name matches.
        /// </summary>
        private AnimSpriteSet FindAnimationSetByName ( string animName )
        {
            if ( _animationSets == null || _animationSets.Length == 0 )
            {
                return null;
            }

            return _animationSets.Where ( x => x.AnimationName == animName ).FirstOrDefault ();
        }


        // Main Animation Loop
        private IEnumerator AnimateSprite ( AnimSpriteSet usedAnimSet )
        {
            // The wait comes before the sprite change, so every frame, including the first,
            // appears SecondsPerFrame after its run starts. Example: DurationPerIteration 1.0 with
            // 4 sprites waits 0.25 s per frame.
            yield return new WaitForSeconds ( usedAnimSet.SecondsPerFrame );

            // Cleared when a finite set reaches its limit, which ends the chain instead of
            // scheduling another frame.
            var continueCoroutine = true;

            switch ( usedAnimSet.DefaultAnimType )
            {
                case AnimationType.Forward:
                    {
                        SetSprite ( usedAnimSet.AnimSprites[ _currentSpriteId ] );
                        _currentSpriteId++;

                        if ( _currentSpriteId >= usedAnimSet.AnimSprites.Length )
                        {
                            _currentSpriteId = 0;
                            usedAnimSet.CurrentIterationCount++;
                        }

                        // Checked on every frame, not only at the wrap. Example with 3 sprites and
                        // DefaultIterations 2: frames 0, 1, 2 raise the count to 1, frames 0, 1, 2
                        // again raise it to 2, and the animation ends with sprite 2 showing.
                        if ( usedAnimSet.CurrentIterationCount >= usedAnimSet.DefaultIterations )
                        {
                            continueCoroutine = false;
                            AnimationFinishedInternal ();
                        }
                        else if ( usedAnimSet.LoopDelay > 0f )
                        {
                            yield return new WaitForSeconds ( usedAnimSet.LoopDelay );
                        }
                    }
                    break;
                case AnimationType.PingPong:
                    {
                        // Ping-pong bounces without showing the end frames twice. Example with 4
                        // sprites: 0, 1, 2, 3 forward, then the index overshoots to 4 and jumps to
                        // 2; then 2, 1, 0 backward, then the undershoot to -1 jumps to 1, turns
                        // forward and counts one iteration.
                        SetSprite ( usedAnimSet.AnimSprites[ _currentSpriteId ] );

                        if ( usedAnimSet.ForwardDirection )
                        {
                            _currentSpriteId += 1;
                        }
                        else
                        {
                            _currentSpriteId -= 1;
                        }

                        if ( usedAnimSet.ForwardDirection &&
                            _currentSpriteId >= usedAnimSet.AnimSprites.Length )
                        {
                            // Length - 2 is the frame before the last one, so the last frame is
                            // not repeated at the turn.
                            _currentSpriteId = usedAnimSet.AnimSprites.Length - 2;
                            usedAnimSet.ForwardDirection = !usedAnimSet.ForwardDirection;
                        }
                        else if ( !usedAnimSet.ForwardDirection && _currentSpriteId < 0 )
                        {
                            _currentSpriteId = 1;
                            usedAnimSet.ForwardDirection = !usedAnimSet.ForwardDirection;
                            // A ping-pong iteration is a full out-and-back pass. It is counted
                            // only on return to the start, which is also where the limit check and
                            // LoopDelay apply.
                            usedAnimSet.CurrentIterationCount++;

                            if ( usedAnimSet.CurrentIterationCount >= usedAnimSet.DefaultIterations )
                            {
                                continueCoroutine = false;
                                AnimationFinishedInternal ();
                            }
                            else if ( usedAnimSet.LoopDelay > 0f )
                            {
                                yield return new WaitForSeconds ( usedAnimSet.LoopDelay );
                            }
                        }
                    }
                    break;
                case AnimationType.EndlessForward:
                    {
                        SetSprite ( usedAnimSet.AnimSprites[ _currentSpriteId ] );
                        _currentSpriteId++;

                        // At each wrap to 0 this mode waits LoopDelay when one is set. It never
                        // counts iterations or raises OnAnimationCompleted.
                        if ( _currentSpriteId >= usedAnimSet.AnimSprites.Length )
                        {
                            _currentSpriteId = 0;
                            if ( usedAnimSet.LoopDelay > 0f )
                            {
                                yield return new WaitForSeconds ( usedAnimSet.LoopDelay );
                            }
                        }
                    }
                    break;
                case AnimationType.EndlessPingPong:
                    {
                        SetSprite ( usedAnimSet.AnimSprites[ _currentSpriteId ] );

                        if ( usedAnimSet.ForwardDirection )
                        {
                            _currentSpriteId += 1;
                        }
                        else
                        {
                            _currentSpriteId -= 1;
                        }

                        if ( usedAnimSet.ForwardDirection &&
                            _currentSpriteId >= usedAnimSet.AnimSprites.Length )
                        {
                            _currentSpriteId = usedAnimSet.AnimSprites.Length - 2;
                            usedAnimSet.ForwardDirection = !usedAnimSet.ForwardDirection;
                        }
                        else if ( !usedAnimSet.ForwardDirection && _currentSpriteId < 0 )
                        {
                            // Turning at the start sets index 0 and adds no iteration, so this
                            // mode runs until it is replaced. LoopDelay, when set, applies once
                            // per full out-and-back pass.
                            _currentSpriteId = 0;
                            usedAnimSet.ForwardDirection = !usedAnimSet.ForwardDirection;

                            if ( usedAnimSet.LoopDelay > 0f )
                            {
                                yield return new WaitForSeconds ( usedAnimSet.LoopDelay );
                            }
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException ();
            }

            if ( continueCoroutine )
            {
                // Each frame runs as its own coroutine. The handle is replaced so that
                // PlayAnimationInternal stops the pending frame, and the current run ends right
                // after this.
                _internalAnimationCoroutine = StartCoroutine ( AnimateSprite ( usedAnimSet ) );
            }
        }

        private void AnimationFinishedInternal()
        {
            if ( OnAnimationCompleted != null )
            {
                OnAnimationCompleted ();
            }
        }

        /// <summary>
        /// An Image found in Awake takes precedence; with neither component present the call does
        /// nothing.
        /// </summary>
        private void SetSprite ( Sprite sprite )
        {
            if ( _targetImage != null )
            {
                _targetImage.sprite = sprite;
            }
            else if ( _targetSpriteRenderer != null )
            {
                _targetSpriteRenderer.sprite = sprite;
            }
        }

        [Serializable]
        private class AnimSpriteSet
        {
            [Tooltip ( "An unique animation identifier." )]
            public string AnimationName;

            [Tooltip ( "A list of sprites, which will been animated." )]
            public Sprite[] AnimSprites;

            [Tooltip ( "The type of the animation itself." )]
            public AnimationType DefaultAnimType;

            [Tooltip ( "The duration of the animation per iteration in seconds." )]
            public float DurationPerIteration = 1.0f;

            [Tooltip ( "The number of iterations the animation will be " )]
            public int DefaultIterations = 1;

            [Tooltip ( "A delay, which each iteration will be applied to." )]
            public float LoopDelay;

            /// <summary>
            /// Runtime count of finished iterations, kept across plays until Reset or a play with
            /// resetIterationCounter clears it.
            /// </summary>
            [NonSerialized]
            public int CurrentIterationCount;

            /// <summary>
            /// Runtime direction for the ping-pong modes, stored on the set rather than on the
            /// component.
            /// </summary>
            [NonSerialized]
            public bool ForwardDirection = true;

            /// <summary>
            /// Splits DurationPerIteration evenly across the sprites. It returns 0 when there are
            /// no sprites, so an empty set does not divide by zero.
            /// </summary>
            public float SecondsPerFrame
            {
                get
                {
                    if ( AnimSprites == null || AnimSprites.Length == 0 )
                    {
                        return 0f;
                    }

                    return DurationPerIteration / AnimSprites.Length;
                }
            }
        }
    }
}
