// Stand-in for DG.Tweening's tween settings and control calls: SetEase/SetDelay/SetLoops/SetUpdate/..., OnComplete/OnStepComplete, From, the Sequence builders, Kill/Complete/Pause/Play, IsPlaying/IsComplete and WaitForCompletion.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.easeCurve = null;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			t.ease = ease;
			t.overshoot = overshoot;
			t.easeCurve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.easeCurve = animCurve;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		/// <summary>True: the tween runs on unscaled time (Time.timeScale does not slow it).</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.unscaled = isIndependentUpdate;
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		/// <summary>Tweens are not pooled here; the call only keeps the chain.</summary>
		public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween
		{
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			t.relative = isRelative;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}

		/// <summary>Sets the target to the given value at once and plays back to the value it had.</summary>
		public static T From<T>(this T t) where T : Tweener
		{
			t.SetFrom();
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Add(s.duration, t);
			return s;
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			s.Add(s.LastInsert, t);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			s.Add(atPosition, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.duration += interval;
			return s;
		}

		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			s.Shift(interval);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.AddCallback(s.duration, callback);
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			s.AddCallback(atPosition, callback);
			return s;
		}
	}

	public static class TweenExtensions
	{
		/// <summary>Goes to the end, fires OnComplete, and kills the tween when it auto-kills; a sequence's own callbacks fire only withCallbacks.</summary>
		public static void Complete(this Tween t, bool withCallbacks = false)
		{
			if (t == null) return;
			t.CompleteNow(withCallbacks);
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active) return;
			if (complete) t.CompleteNow(false);
			t.KillNow();
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null) t.playing = false;
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active) t.playing = true;
			return t;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.playing && !t.complete;
		}

		public static bool IsComplete(this Tween t)
		{
			return t != null && t.complete;
		}

		public static YieldInstruction WaitForCompletion(this Tween t)
		{
			return new TweenCompletion(t);
		}
	}
}
