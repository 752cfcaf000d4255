// Stand-in for DG.Tweening's shortcut extensions on engine types: Transform, RectTransform, SpriteRenderer, CanvasGroup, and DOKill on any Component.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// ---- Transform: position

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Tweens.Vector3(target, () => target.position, v => target.position = Tweens.Snap(v, snapping), endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Tweens.Float(target, () => target.position.x, x => { Vector3 p = target.position; p.x = Tweens.Snap(x, snapping); target.position = p; }, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Tweens.Float(target, () => target.position.y, y => { Vector3 p = target.position; p.y = Tweens.Snap(y, snapping); target.position = p; }, endValue, duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Tweens.Vector3(target, () => target.localPosition, v => target.localPosition = Tweens.Snap(v, snapping), endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Tweens.Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = Tweens.Snap(y, snapping); target.localPosition = p; }, endValue, duration);
		}

		// ---- Transform: scale

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Tweens.Vector3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOScaleY(this Transform target, float endValue, float duration)
		{
			return Tweens.Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
		}

		/// <summary>Shakes the scale towards punch and back, vibrato times, ending at the start scale.</summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			var tween = Tweens.Vector3(target, () => target.localScale, v => target.localScale = v, punch, duration);
			tween.evaluate = (start, p, t) =>
			{
				float wave = Mathf.Sin(t * Mathf.PI * Math.Max(vibrato, 1));
				if (wave < 0f) wave *= Mathf.Clamp01(elasticity);
				return start + p * (wave * (1f - t));
			};
			tween.add = null;
			return tween.SetEase(Ease.Linear);
		}

		/// <summary>Shakes the position around its start (a fixed pattern, so runs repeat), ending at the start.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			var tween = Tweens.Vector3(target, () => target.localPosition, v => target.localPosition = Tweens.Snap(v, snapping), Vector3.zero, duration);
			float cycles = Math.Max(vibrato, 1) * Math.Max(duration, 0.01f);
			// The randomness argument is never read, and the offset follows sine and cosine curves
			// at fixed rates, whereas DOTween picks random shake directions spread by randomness
			// degrees.
			tween.evaluate = (start, end, t) =>
			{
				if (t >= 1f) return start;
				float amount = strength * (fadeOut ? 1f - t : 1f);
				float angle = t * cycles * 2f * Mathf.PI;
				return start + new Vector3(Mathf.Sin(angle), Mathf.Cos(angle * 1.3f), 0f) * amount;
			};
			tween.add = null;
			return tween.SetEase(Ease.Linear);
		}

		// ---- Transform: rotation

		public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			var tween = Tweens.Vector3(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
			if (mode == RotateMode.Fast) tween.resolveEnd = Tweens.ShortestEuler;
			return tween;
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			var tween = Tweens.Vector3(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration);
			if (mode == RotateMode.Fast) tween.resolveEnd = Tweens.ShortestEuler;
			return tween;
		}

		public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			var tween = new TweenerCore<Quaternion, Quaternion, NoOptions>(() => target.rotation, q => target.rotation = q, endValue, duration, (a, b, t) => Quaternion.Slerp(a, b, t));
			return Tweens.Register(tween, target);
		}

		// ---- Transform: jump and path

		/// <summary>Moves to endValue in numJumps hops of jumpPower height; returns the sequence that plays them.</summary>
		public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			int jumps = Math.Max(numJumps, 1);
			var hop = Tweens.Vector3(target, () => target.localPosition, v => target.localPosition = Tweens.Snap(v, snapping), endValue, duration);
			hop.evaluate = (start, end, t) => UnityEngine.Vector3.LerpUnclamped(start, end, t) + new Vector3(0f, jumpPower * Mathf.Abs(Mathf.Sin(t * jumps * Mathf.PI)), 0f);
			hop.SetEase(Ease.Linear);
			Sequence sequence = DOTween.Sequence().Append(hop);
			sequence.target = target;
			return sequence;
		}

		/// <summary>Moves the local position along the points (from where it is), straight or on a Catmull-Rom curve.</summary>
		public static TweenerCore<Vector3, Vector3[], PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			Vector3 last = path.Length > 0 ? path[path.Length - 1] : target.localPosition;
			// pathMode, resolution and gizmoColor are never read, and PathPoint gives every
			// segment the same share of time whatever its length, whereas DOTween measures the
			// path so the target moves along it at an even speed.
			var tween = new TweenerCore<Vector3, Vector3[], PathOptions>(() => target.localPosition, v => target.localPosition = v, last, duration,
				(start, end, t) => Tweens.PathPoint(start, path, pathType, t));
			return Tweens.Register(tween, target);
		}

		// ---- RectTransform

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Tweens.Vector2(target, () => target.anchoredPosition, v => target.anchoredPosition = Tweens.Snap(v, snapping), endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return Tweens.Float(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = Tweens.Snap(x, snapping); target.anchoredPosition = p; }, endValue, duration);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Tweens.Vector2(target, () => target.sizeDelta, v => target.sizeDelta = Tweens.Snap(v, snapping), endValue, duration);
		}

		// ---- SpriteRenderer and CanvasGroup

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return Tweens.Color(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return Tweens.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Tweens.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}

		// ---- Any component

		/// <summary>Kills the tweens whose target is this component; returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}

	/// <summary>Builds the tweeners of the shortcuts.</summary>
	internal static class Tweens
	{
		internal static T Register<T>(T tween, object target) where T : Tween
		{
			tween.target = target;
			TweenManager.Add(tween);
			return tween;
		}

		internal static TweenerCore<float, float, FloatOptions> Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			TweenerCore<float, float, FloatOptions> tween = TweenManager.Float(getter, setter, endValue, duration);
			tween.target = target;
			return tween;
		}

		internal static TweenerCore<Vector2, Vector2, VectorOptions> Vector2(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			var tween = new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => UnityEngine.Vector2.LerpUnclamped(a, b, t));
			tween.add = (a, b) => a + b;
			tween.subtract = (a, b) => a - b;
			return Register(tween, target);
		}

		internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			var tween = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => UnityEngine.Vector3.LerpUnclamped(a, b, t));
			tween.add = (a, b) => a + b;
			tween.subtract = (a, b) => a - b;
			return Register(tween, target);
		}

		internal static TweenerCore<Color, Color, ColorOptions> Color(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			var tween = new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
			tween.add = (a, b) => a + b;
			tween.subtract = (a, b) => a - b;
			return Register(tween, target);
		}

		/// <summary>The end angles moved by whole turns so each axis turns the short way (at most 180 degrees).</summary>
		internal static Vector3 ShortestEuler(Vector3 start, Vector3 end)
		{
			return new Vector3(start.x + Mathf.DeltaAngle(start.x, end.x), start.y + Mathf.DeltaAngle(start.y, end.y), start.z + Mathf.DeltaAngle(start.z, end.z));
		}

		internal static float Snap(float value, bool snapping) { return snapping ? Mathf.Round(value) : value; }

		internal static Vector2 Snap(Vector2 v, bool snapping) { return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v; }

		internal static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v; }

		/// <summary>The point at t (0..1) along start then the waypoints, each segment taking an equal share of t.</summary>
		internal static Vector3 PathPoint(Vector3 start, Vector3[] path, PathType type, float t)
		{
			int count = path.Length + 1;
			if (count < 2) return start;
			Func<int, Vector3> point = i => i <= 0 ? start : path[Math.Min(i, count - 1) - 1];
			float scaled = Mathf.Clamp01(t) * (count - 1);
			int segment = Math.Min((int)scaled, count - 2);
			float u = scaled - segment;
			Vector3 p1 = point(segment);
			Vector3 p2 = point(segment + 1);
			if (type == PathType.Linear) return UnityEngine.Vector3.LerpUnclamped(p1, p2, u);
			Vector3 p0 = segment == 0 ? p1 : point(segment - 1);
			Vector3 p3 = segment + 2 >= count ? p2 : point(segment + 2);
			// Catmull-Rom spline through p1 and p2.
			float u2 = u * u;
			float u3 = u2 * u;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
		}
	}
}
