/*
 * Visual side of a board entity: Entity.view points here and entity points back. It wraps an
 * optional child Animation whose idle clip is queued again after each played clip. It tweens its
 * local position and stops an unfinished move tween before starting the next. When destroyed it
 * either goes back to a DynamicAssetPool or is destroyed. HasView tells whether an entity has a
 * view.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame;

namespace PuzzleCore
{
	public static class EntityViewExtensions {
		static public bool HasView (this Entity e)
		{
			return e.view != null;
		}
	}
	public class EntityView : MonoBehaviour
	{
		public Entity entity;

		/// <summary>
		/// Hides Component.animation; the first child Animation found in Awake, possibly null,
		/// which the play and stop methods check.
		/// </summary>
		new private Animation animation;
		private string idleAnimation;

		private Tweener moveViewTween;

		private HitpointsView hitPoints;
		private BaseSpriteView spriteView;
		public BaseSpriteView SpriteView { get { return spriteView; } }

		private DynamicAssetPool pool;

		protected void Awake ()
		{
			animation = GetComponentInChildren<Animation> ();
			spriteView = GetComponent<BaseSpriteView> ();
		}

		/// <summary>
		/// Looked up on first access, and looked up again on later accesses while none is found.
		/// </summary>
		public HitpointsView HitPoints {
			get {
				if (hitPoints == null) {
					hitPoints = GetComponent<HitpointsView> ();
				}
				return hitPoints;
			}
		}

		/// <summary>
		/// Scans the clip states by name; needs a non-null animation.
		/// </summary>
		public bool HasAnimation (string name)
		{
			foreach (AnimationState state in animation) {
				if (state.name == name) {
					return true;
				}
			}
			return false;

		}

		/// <summary>
		/// Ignored when there is no animation or no clip of that name; otherwise the clip is queued
		/// after whatever is playing and remembered for PlayAnimation.
		/// </summary>
		public void SetIdleAnimation (string name)
		{
			if (animation != null && HasAnimation (name)) {
				idleAnimation = name;
				animation.PlayQueued (idleAnimation);
			}
		}

		/// <summary>
		/// With ignoreIfNotAvailable false, an unknown name is passed straight to Animation.Play.
		/// </summary>
		public void PlayAnimation (string name, bool ignoreIfNotAvailable = false)
		{
			if (animation != null) {
				if (ignoreIfNotAvailable && !HasAnimation (name)) {
					return;
				}

				if (animation.isPlaying && animation.clip != null) {
					// Hack. Some animations start with a pose of the previous animation. That looks bad.
					animation [animation.clip.name].normalizedTime = 0f;
					// Sample applies the rewound pose at once, before the new clip starts.
					animation.Sample ();
				}
				animation.Play (name);
				// Queues the idle clip again so the entity returns to it when this clip ends.
				if (!string.IsNullOrEmpty (idleAnimation)) {
					animation.PlayQueued (idleAnimation);
				}
			}
		}

		public void StopAllAnimations ()
		{
			if (animation != null) {
				animation.Stop ();
			}
		}

		public void StopAnimation (string name)
		{
			if (animation != null) {
				animation.Stop (name);
			}
		}

		/// <summary>
		/// Stops a running move tween first so it cannot later pull the view away from the entity's
		/// position.
		/// </summary>
		public void UpdateView ()
		{
			KillMoveViewTweenIfNotCompleted ();
			transform.localPosition = entity.position;
		}

		public void UpdateSprite ()
		{
			if (spriteView != null) {
				spriteView.SetSprite (entity);
			}
		}

		/// <summary>
		/// Kill(false) stops the tween where it is, without jumping to its end value.
		/// </summary>
		private void KillMoveViewTweenIfNotCompleted()
		{
			if (moveViewTween != null && !moveViewTween.IsComplete())
			{
				moveViewTween.Kill(false);
			}
		}

		/// <summary>
		/// Snaps to from, then tweens to to; the entity's own position is not changed.
		/// </summary>
		public void MoveView (Vector2 from, Vector2 to, float duration)
		{
			KillMoveViewTweenIfNotCompleted ();
			transform.localPosition = from;
			moveViewTween = transform.DOLocalMove (to, duration);
		}

		/// <summary>
		/// Starts from the current local position, which may be partway through a stopped tween.
		/// </summary>
		public void MoveView (Vector2 to, float duration)
		{
			KillMoveViewTweenIfNotCompleted ();
			moveViewTween = transform.DOLocalMove (to, duration);
		}

		public void RotateView (float eulerZ)
		{
			transform.localRotation = Quaternion.Euler (0, 0, eulerZ);
		}
		
		/// <summary>
		/// A pooled view cuts the entity link in both directions before release, so a reused view
		/// carries no old entity; an unpooled view leaves entity.view set.
		/// </summary>
		public void DestroyView () {
			if (pool != null) {
				entity.view = null;
				entity = null;
				pool.Release(this);
			}
			else {
				Obj.Destroy (this);
			}
		}

		/// <summary>
		/// ViewFactory sets this for gem views; it decides what DestroyView does.
		/// </summary>
		public void SetPool (DynamicAssetPool assetPool) {
			pool = assetPool;
		}

		/// <summary>
		/// Turns off only the sprite renderer; the object, its animation and its tweens keep
		/// running.
		/// </summary>
		public void Hide ()
		{
			if (spriteView != null) {
				spriteView.SpriteRenderer.enabled = false;
			}
		}

		public void Show ()
		{
			if (spriteView != null) {
				spriteView.SpriteRenderer.enabled = true;
			}
		}
	}
}
