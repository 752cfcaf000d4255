/*
 * Runs a scene root's show, hide, suspend and resume transitions. A transition plays its
 * AnimationClip when one is configured, and otherwise tweens the canvas group. OnPostConstruct
 * must run first: it attaches aspect adjusters, records the position the tweens start from,
 * registers the clips and poses the root at the start of Show. TransitionPlay is the coroutine
 * that updates TransitionState and calls the hooks around the animation. TransitionSample instead
 * poses a transition at a given fraction for scrubbed playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Transitions;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Foundation.SceneRoot
{
    /// <summary>
    /// Pairs a transition with a clip. Entries whose clip is null are skipped at setup, so their
    /// transition uses the tween.
    /// </summary>
    [Serializable]
    public class TransitionClip
    {
        [SerializeField]
        public SceneTransition transition;

        [SerializeField]
        public AnimationClip clip;
    }

    public abstract class AnimatedSceneRoot : SceneRoot
    {
        [Header("AnimatedSceneRoot")]
        [SerializeField]
        public Canvas _canvas;

        [SerializeField]
        public CanvasGroup _canvasGroup;

        [IgnoreReferenceCheck]
        [SerializeField]
        protected RectTransform _rectTransform;

        /// <summary>
        /// Filled by the Animation property. Members that read this field directly reach it only
        /// after OnPostConstruct has registered at least one clip through that property.
        /// </summary>
        Animation _animation;

        [SerializeField]
        protected List<TransitionClip> _transitions = new List<TransitionClip>();

        /// <summary>
        /// Filled in OnPostConstruct from _transitions. Two entries with the same transition and
        /// non-null clips make Add throw.
        /// </summary>
        [SerializeField]
        protected Dictionary<SceneTransition, TransitionClip>
            _transitionsDict = new Dictionary<SceneTransition, TransitionClip>();

        /// <summary>
        /// -1 means nothing has been sampled yet, so any fraction from 0 to 1 counts as new.
        /// </summary>
        float _prevSampleTime = -1;

        /// <summary>
        /// Start position handed to the tween fallback so it can move the canvas group relative to
        /// it.
        /// </summary>
        Vector3 _initalPosition;

        int _zIndex;
        
        Animation Animation
        {
            get
            {
                if (_animation)
                {
                    return _animation;
                }

                _animation = this.gameObject.GetComponent<Animation>();
                if (!_animation)
                {
                    _animation = this.gameObject.AddComponent<Animation>();
                }

                return _animation;
            }
        }

        public bool Dismissed { get; set; }

        public CanvasScaler CanvasScaler
        {
            get { return _canvas.GetComponent<CanvasScaler>(); }
        }

        public SceneTransition TransitionState { get; private set; }

        /// <summary>
        /// Order matters: the canvas group's position must be captured and the clips registered
        /// before the initial Show sample can use them.
        /// </summary>
        public override void OnPostConstruct()
        {
            base.OnPostConstruct();
            AspectAdjustScaler aspectAdjust = _canvas.gameObject.AddComponent<AspectAdjustScaler>();
            aspectAdjust.scaler = CanvasScaler;

            if (_canvasGroup != null && _canvasGroup.gameObject.GetComponent<AspectAdjustRect>() == null)
            {
                _canvasGroup.gameObject.AddComponent<AspectAdjustRect>();
            }

            _initalPosition = _canvasGroup.transform.localPosition;

            foreach (TransitionClip c in _transitions)
            {
                if (c.clip != null)
                {
                    Animation.AddClip(c.clip, c.clip.name);
                    _transitionsDict.Add(c.transition, c);
                }
            }

            // Poses the root at the first frame of its show clip. The reset then lets a later
            // sample at 0 run instead of being skipped as a repeat.
            if (_transitionsDict.ContainsKey(SceneTransition.Show))
            {
                TransitionSample(SceneTransition.Show, 0);
                _prevSampleTime = -1;
            }
        }

        /// <summary>
        /// Adds to the existing sorting orders rather than replacing them, so the calls accumulate.
        /// Example: a canvas at order 2 becomes 7 after SetZIndex(5), and 12 after a second call.
        /// Inactive children are included.
        /// </summary>
        public virtual void SetZIndex(int index)
        {
            _zIndex = index;

            //Set Camera Depth
            _canvas.worldCamera.depth = index;
            foreach (Canvas c in GetComponentsInChildren<Canvas>(true))
            {
                c.sortingOrder += index;
            }
            foreach (ParticleSystemRenderer c in GetComponentsInChildren<ParticleSystemRenderer>(true))
            {
                c.sortingOrder += index;
            }
        }

        public int GetZIndex()
        {
            return _zIndex;
        }

        /// <summary>
        /// A repeated fraction, or one above 1, does nothing; the above-1 case also leaves
        /// _prevSampleTime unchanged.
        /// </summary>
        public void TransitionSample(SceneTransition transition, float tNormalized)
        {
            if (tNormalized != _prevSampleTime)
            {
                if (tNormalized <= 1f)
                {
                    if (_transitionsDict.ContainsKey(transition))
                    {
                        AnimationClip clip = _transitionsDict[transition].clip;
                        AnimationState state = _animation[clip.name];
                        // The state is enabled only for the Sample call and then disabled, so the
                        // clip poses the object without continuing to play.
                        state.enabled = true;
                        state.weight = 1f;
                        state.normalizedTime = tNormalized;
                        _animation.Sample();
                        state.enabled = false;
                    }
                    else
                    {
                        SceneTransitions.TweenSample(transition, _canvasGroup, tNormalized);
                    }

                    _prevSampleTime = tNormalized;
                }
            }
        }

        /// <summary>
        /// Going to the current state, or a forbidden change, ends at once without calling either
        /// hook. The state is set before the animation runs, so a call made meanwhile sees the
        /// target state.
        /// </summary>
        public IEnumerator TransitionPlay(SceneTransition to)
        {
            SceneTransition from = TransitionState;

            if (from == to || TransitionForbidden(from, to))
            {
                yield break;
            }

            TransitionState = to;

            BeforeTransition(from, to);

            switch (to)
            {
                case SceneTransition.Show:
                case SceneTransition.Resume:
                    yield return ShowTransition(from, to);
                    break;
                case SceneTransition.Hide:
                case SceneTransition.Supsend:
                    yield return HideTransition(from, to);
                    break;
                default:
                    yield return CustomTransition(from, to);
                    break;
            }

            AfterTransition(from, to);

            yield return null;
        }

        /// <summary>
        /// Hide to Supsend and Show to Resume are refused because the root is already in the pose
        /// those transitions would give.
        /// </summary>
        bool TransitionForbidden(SceneTransition from, SceneTransition to)
        {
            return from == SceneTransition.Hide && to == SceneTransition.Supsend ||
                   from == SceneTransition.Show && to == SceneTransition.Resume;
        }

        protected virtual void BeforeTransition(SceneTransition from, SceneTransition to)
        {
        }

        protected virtual void AfterTransition(SceneTransition from, SceneTransition to)
        {
        }

        /// <summary>
        /// Resume reuses the Show clip and Supsend reuses the Hide clip, so one pair of clips or
        /// tweens serves all four. Any other transition is looked up unchanged, and without a clip
        /// it tweens for 0.25 seconds.
        /// </summary>
        protected virtual IEnumerator CustomTransition(SceneTransition from, SceneTransition to)
        {
            if (to == SceneTransition.Resume)
            {
                to = SceneTransition.Show;
            }

            if (to == SceneTransition.Supsend)
            {
                to = SceneTransition.Hide;
            }

            if (_transitionsDict.ContainsKey(to))
            {
                yield return AnimationClipPlayWait(to);
            }
            else
            {
                yield return SceneTransitions.TweenPlayWait(to, _canvasGroup, _initalPosition, 0.25f);
            }
        }

        /// <summary>
        /// The canvas is activated and made interactable before animating, so the root is visible
        /// during the show.
        /// </summary>
        IEnumerator ShowTransition(SceneTransition from, SceneTransition to)
        {
            SetActive(true);
            _canvasGroup.interactable = true;
            yield return CustomTransition(from, to);
        }

        /// <summary>
        /// Input is disabled before the animation starts. Only Supsend deactivates the canvas
        /// afterwards; Hide leaves it active.
        /// </summary>
        IEnumerator HideTransition(SceneTransition from, SceneTransition to)
        {
            if (_canvasGroup == null)
            {
                yield break;
            }

            _canvasGroup.interactable = false;

            yield return CustomTransition(from, to);
            if (to == SceneTransition.Supsend)
            {
                SetActive(false);
            }
        }

        public virtual void SetActive(bool active)
        {
            if (_canvas != null && _canvas.gameObject != null)
            {
                _canvas.gameObject.SetActive(active);
            }
        }

        protected void CloseAny<T>() where T : ModalSceneRoot
        {
            T existing = GetInstance<T>();
            if (existing != null)
            {
                existing.OnBackButton();
            }
        }

        /// <summary>
        /// The indexer throws when no entry exists, which is why callers check ContainsKey first.
        /// The wait ends when the clip stops playing or the Animation component is destroyed.
        /// </summary>
        protected IEnumerator AnimationClipPlayWait(SceneTransition transition)
        {
            AnimationClip clip = _transitionsDict[transition].clip;
            //If there is no transition clip we don't want to break the flow
            if(clip != null && _animation)
            {
                _animation.Stop();
                _animation.Play(clip.name, PlayMode.StopAll);
                
                yield return new WaitWhile(() => _animation != null && _animation.IsPlaying(clip.name));
                
            }
            //Just in case WaitWhile doesn't take a frame
            yield return null;
        }
    }
}
