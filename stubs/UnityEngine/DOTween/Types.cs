// Stand-in for DG.Tweening's public types: Tween, Tweener, Sequence, TweenerCore, the callback and getter/setter delegates, Ease, LoopType, RotateMode, PathType, PathMode and the plug-in option types.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		OutQuad,
		InOutQuad,
		InOutCubic,
		InBack,
		OutBack
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360
	}

	public enum PathType
	{
		Linear,
		CatmullRom
	}

	public enum PathMode
	{
		Ignore,
		Full3D,
		TopDown2D,
		Sidescroller2D
	}

	/// <summary>A tween or a sequence: a body of <see cref="duration"/> seconds played <see cref="loops"/> times after <see cref="delay"/>.</summary>
	public abstract class Tween
	{
		public object id;
		public object target;
		public float timeScale = 1f;

		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.Unset;
		internal float overshoot = 1.70158f;
		internal AnimationCurve easeCurve;
		internal bool unscaled;
		internal bool autoKill = true;
		internal bool relative;
		internal TweenCallback onComplete;
		internal TweenCallback onStepComplete;

		internal bool active = true;
		internal bool playing = true;
		internal bool complete;
		internal bool startedUp;
		internal bool rendered;
		internal float elapsedDelay;
		internal float elapsed;
		internal int completedLoops;
		internal Sequence parent;

		internal const float Epsilon = 1e-4f;

		/// <summary>Length of the body over all loops (one loop when infinite and nested), without the delay.</summary>
		internal float FullDuration { get { return loops < 0 ? (parent != null ? duration : float.PositiveInfinity) : duration * loops; } }

		internal virtual void Startup() { }

		/// <summary>Shows the body at the given position of the given loop.</summary>
		internal abstract void Render(int loop, float position, bool internalCallbacks);

		/// <summary>Puts the body back to its start, as before the first update.</summary>
		internal abstract void RenderStart();

		/// <summary>Moves the tween to the given time of its body (delay excluded) and fires the callbacks passed on the way.</summary>
		internal void Goto(float time, bool internalCallbacks)
		{
			if (!active) return;
			if (!startedUp)
			{
				startedUp = true;
				Startup();
			}
			if (time < 0f) time = 0f;
			float full = FullDuration;
			// The clock adds 1/60 s steps in floats: a time within Epsilon of a boundary counts as on it.
			bool toEnd = time + Epsilon >= full;
			int loop;
			float position;
			int completed;
			if (toEnd)
			{
				loop = Math.Max(loops, 1) - 1;
				position = duration;
				completed = Math.Max(loops, 1);
			}
			else
			{
				loop = duration > 0f ? (int)((time + Epsilon) / duration) : 0;
				position = Math.Max(0f, time - loop * duration);
				completed = loop;
			}
			int previous = completedLoops;
			// Loops passed over since the last update are played to their end first, so their callbacks fire.
			for (int passed = rendered ? previous : loop; passed < loop && active; passed++) Render(passed, duration, internalCallbacks);
			elapsed = time;
			rendered = true;
			completedLoops = completed;
			Render(loop, position, internalCallbacks);
			for (int i = previous; i < completed && active; i++) onStepComplete?.Invoke();
			if (toEnd && !complete)
			{
				complete = true;
				onComplete?.Invoke();
			}
			else if (!toEnd)
			{
				complete = false;
			}
		}

		internal void Rewind()
		{
			if (!startedUp) return;
			RenderStart();
			elapsed = 0f;
			elapsedDelay = 0f;
			completedLoops = 0;
			complete = false;
			rendered = false;
		}

		/// <summary>Goes to the end (of the current loop when the loops are infinite) and fires OnComplete.</summary>
		internal void CompleteNow(bool internalCallbacks)
		{
			if (!active || complete) return;
			if (loops < 0) loops = completedLoops + 1;
			elapsedDelay = delay;
			Goto(FullDuration, internalCallbacks);
			if (autoKill && parent == null) KillNow();
		}

		internal virtual void KillNow()
		{
			if (!active) return;
			active = false;
			playing = false;
			TweenManager.Remove(this);
		}

		internal bool TargetGone { get { return target is UnityEngine.Object o && !UnityEngine.Object.Alive(o); } }

		internal float EasedPosition(float t)
		{
			if (easeCurve != null) return easeCurve.Evaluate(t);
			return EaseCurves.Evaluate(ease == Ease.Unset ? DOTween.defaultEaseType : ease, t, overshoot);
		}
	}

	public abstract class Tweener : Tween
	{
		/// <summary>Plays from the given end value back to the current one, setting it at once.</summary>
		internal abstract void SetFrom();
	}

	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			public float At;
			public Tween Tween;
			public TweenCallback Callback;
			public bool Fired;
		}

		private readonly List<Item> _items = new List<Item>();
		private float _lastInsert;
		private int _renderedLoop = -1;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		internal void Add(float at, Tween tween)
		{
			if (tween == null || tween.parent != null || !tween.active) return;
			TweenManager.Remove(tween);
			tween.parent = this;
			_items.Add(new Item { At = at, Tween = tween });
			_lastInsert = at;
			duration = Math.Max(duration, at + tween.delay + tween.FullDuration);
		}

		internal void AddCallback(float at, TweenCallback callback)
		{
			_items.Add(new Item { At = at, Callback = callback });
			duration = Math.Max(duration, at);
		}

		internal float LastInsert { get { return _lastInsert; } }

		internal void Shift(float interval)
		{
			foreach (Item item in _items) item.At += interval;
			_lastInsert += interval;
			duration += interval;
		}

		internal override void Render(int loop, float position, bool internalCallbacks)
		{
			if (loop != _renderedLoop)
			{
				if (_renderedLoop >= 0 && loopType != LoopType.Yoyo) RenderStart();
				foreach (Item item in _items) item.Fired = false;
				_renderedLoop = loop;
			}
			float p = position;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) p = duration - p;
			if (duration > 0f) p = EasedPosition(p / duration) * duration;
			foreach (Item item in Ordered())
			{
				if (!active) return;
				if (item.Callback != null)
				{
					if (!item.Fired && p + Epsilon >= item.At)
					{
						item.Fired = true;
						if (internalCallbacks) item.Callback();
					}
					continue;
				}
				Tween child = item.Tween;
				if (!child.active) continue;
				float local = p - item.At - child.delay;
				if (local + Epsilon < 0f)
				{
					if (child.rendered) child.Rewind();
					continue;
				}
				local = Math.Min(local, child.FullDuration);
				if (child.rendered && child.elapsed == local) continue;
				child.Goto(local, internalCallbacks);
			}
		}

		internal override void RenderStart()
		{
			List<Item> ordered = Ordered();
			for (int i = ordered.Count - 1; i >= 0; i--)
			{
				if (ordered[i].Tween != null && ordered[i].Tween.active) ordered[i].Tween.Rewind();
				ordered[i].Fired = false;
			}
		}

		private List<Item> Ordered()
		{
			var list = new List<Item>(_items);
			// A stable sort by start time: what starts later is drawn last.
			return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(list, i => i.At));
		}

		internal override void KillNow()
		{
			if (!active) return;
			base.KillNow();
			foreach (Item item in _items)
			{
				if (item.Tween != null) item.Tween.KillNow();
			}
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>A tweener of a value of type T1 (T2 is the type the end value was given as; here always T1).</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		internal DOGetter<T1> getter;
		internal DOSetter<T1> setter;
		internal T1 startValue;
		internal T1 endValue;
		internal Func<T1, T1, float, T1> evaluate;
		internal Func<T1, T1, T1> add;
		internal Func<T1, T1, T1> subtract;
		internal Func<T1, T1, T1> resolveEnd;
		private int _shiftedLoops;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T1 endValue, float duration, Func<T1, T1, float, T1> evaluate)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.evaluate = evaluate;
		}

		internal override void Startup()
		{
			startValue = getter();
			if (resolveEnd != null) endValue = resolveEnd(startValue, endValue);
			if (relative && add != null) endValue = add(startValue, endValue);
		}

		internal override void SetFrom()
		{
			T1 current = getter();
			T1 from = relative && add != null ? add(current, endValue) : endValue;
			startValue = from;
			endValue = resolveEnd != null ? resolveEnd(from, current) : current;
			startedUp = true;
			setter(from);
		}

		internal override void Render(int loop, float position, bool internalCallbacks)
		{
			if (TargetGone) return;
			float t = duration > 0f ? position / duration : 1f;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			if (loopType == LoopType.Incremental) ShiftTo(loop);
			setter(evaluate(startValue, endValue, EasedPosition(t)));
		}

		internal override void RenderStart()
		{
			if (loopType == LoopType.Incremental) ShiftTo(0);
			if (!TargetGone) setter(evaluate(startValue, endValue, 0f));
		}

		/// <summary>Incremental loops: each loop starts where the previous one ended.</summary>
		private void ShiftTo(int loop)
		{
			if (add == null || subtract == null) return;
			while (_shiftedLoops < loop)
			{
				T1 change = subtract(endValue, startValue);
				startValue = endValue;
				endValue = add(endValue, change);
				_shiftedLoops++;
			}
			while (_shiftedLoops > loop)
			{
				T1 change = subtract(endValue, startValue);
				endValue = startValue;
				startValue = subtract(startValue, change);
				_shiftedLoops--;
			}
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct NoOptions { }

	public struct FloatOptions { }

	public struct VectorOptions { }

	public struct ColorOptions { }

	public struct PathOptions { }
}
