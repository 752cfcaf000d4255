/*
 * Sprite view that ignores entity data and plays one named animation on a SpriteAnim found on this
 * object or its children.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

using UnityEngine;

namespace PuzzleCore
{
    [RequireComponent(typeof(SpriteRenderer), typeof(SpriteAnim))]
    public class AnimatedSpriteView : BaseSpriteView
    {
        [SerializeField]
        private string _targetAnimationName;
        protected SpriteAnim Animator;

        protected override void Awake()
        {
            base.Awake();
            Animator = GetComponentInChildren<SpriteAnim>();
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, which gives the
        /// animation name its default.
        /// </summary>
        private void Reset()
        {
            this._targetAnimationName = "Default";
        }

        public override void SetSprite(Entity e)
        {
            // Relies on Awake having run, since Animator is assigned there.
            Animator.PlayAnimation(this._targetAnimationName);
        }
    }
}
