using System;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    [RequireComponent(typeof(SpriteAnim), typeof(SpriteRenderer))]
    public class OneTimeAnimationEffectView :MonoBehaviour
    {
        [SerializeField] string _targetAnimationName;
        [NonSerialized] SpriteAnim _animator;
        public Action<OneTimeAnimationEffectView> OnFinishedAnimation;
        
        void Awake()
        {
            _animator = GetComponent<SpriteAnim>();
        }


        void Start()
        {
            // Subscribed in Start rather than Awake, so the animator from Awake is already
            // assigned.
            _animator.OnAnimationCompleted += OnAnimationCompleted;
        }
        
        void OnEnable()
        {
            // Playback restarts every time the object is enabled, which lets a pooled instance be
            // reused.
            _animator.PlayAnimation(_targetAnimationName);
        }

        void OnAnimationCompleted()
        {
            // When a handler is set, it owns the instance and nothing is destroyed here; without
            // one, the object destroys itself.
            if (OnFinishedAnimation != null) {
                OnFinishedAnimation(this);
            } else {
                Destroy(gameObject);
            }
        }

        public void Reset() {
            _animator.Reset();
        }
    }
}
