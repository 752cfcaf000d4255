// Stand-in for DG.Tweening's engine: the DOTween entry points, the update of the live tweens on the stand-in clock (PlayerLoop.Updated) and the ease curves.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		/// <summary>The ease of new tweeners that set none (sequences play linearly).</summary>
		public static Ease defaultEaseType = Ease.OutQuad;

		public static Sequence Sequence()
		{
			var sequence = new Sequence();
			TweenManager.Add(sequence);
			return sequence;
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return TweenManager.Float(getter, setter, endValue, duration);
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			var tween = new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration,
				(a, b, t) => (int)Math.Round(a + (b - a) * (double)t, MidpointRounding.AwayFromZero));
			tween.add = (a, b) => a + b;
			tween.subtract = (a, b) => a - b;
			TweenManager.Add(tween);
			return tween;
		}

		/// <summary>Kills the running tweens whose target or id is the given object (or that are that object); returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null) return 0;
			int count = 0;
			foreach (Tween tween in TweenManager.Live())
			{
				if (ReferenceEquals(tween, targetOrId) || Equals(tween.target, targetOrId) || Equals(tween.id, targetOrId))
				{
					if (complete) tween.CompleteNow(false);
					tween.KillNow();
					count++;
				}
			}
			return count;
		}

		public static int KillAll(bool complete = false)
		{
			int count = 0;
			foreach (Tween tween in TweenManager.Live())
			{
				if (complete) tween.CompleteNow(false);
				tween.KillNow();
				count++;
			}
			return count;
		}

		/// <summary>Drops every tween without callbacks, as a new start of the player.</summary>
		internal static void Clear()
		{
			TweenManager.Clear();
		}
	}

	/// <summary>Holds the top-level tweens and advances them once a frame after Update.</summary>
	internal static class TweenManager
	{
		private static readonly List<Tween> Tweens = new List<Tween>();

		static TweenManager()
		{
			PlayerLoop.Updated += Update;
		}

		internal static void Add(Tween tween) { Tweens.Add(tween); }

		internal static void Remove(Tween tween) { Tweens.Remove(tween); }

		internal static void Clear()
		{
			foreach (Tween tween in Tweens) tween.active = false;
			Tweens.Clear();
		}

		internal static Tween[] Live() { return Tweens.ToArray(); }

		internal static TweenerCore<float, float, FloatOptions> Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			var tween = new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
			tween.add = (a, b) => a + b;
			tween.subtract = (a, b) => a - b;
			Add(tween);
			return tween;
		}

		private static void Update()
		{
			foreach (Tween tween in Tweens.ToArray())
			{
				if (!tween.active || tween.parent != null || !tween.playing || tween.complete) continue;
				if (tween.TargetGone)
				{
					tween.KillNow();
					continue;
				}
				float dt = (tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * tween.timeScale;
				if (tween.elapsedDelay < tween.delay)
				{
					tween.elapsedDelay += dt;
					if (tween.elapsedDelay + Tween.Epsilon < tween.delay) continue;
					dt = Math.Max(0f, tween.elapsedDelay - tween.delay);
					tween.elapsedDelay = tween.delay;
				}
				try
				{
					tween.Goto(tween.elapsed + dt, true);
				}
				catch (Exception e)
				{
					tween.KillNow();
					PlayerLoop.Report(e);
					continue;
				}
				if (tween.complete && tween.autoKill) tween.KillNow();
			}
		}
	}

	/// <summary>The standard easing equations over t in 0..1.</summary>
	internal static class EaseCurves
	{
		internal static float Evaluate(Ease ease, float t, float overshoot)
		{
			const float halfPi = Mathf.PI / 2f;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - Mathf.Cos(t * halfPi);
				case Ease.OutSine:
					return Mathf.Sin(t * halfPi);
				case Ease.InOutSine:
					return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
				case Ease.OutQuad:
					return 1f - (1f - t) * (1f - t);
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
				case Ease.InOutCubic:
					return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
				case Ease.InBack:
					return (overshoot + 1f) * t * t * t - overshoot * t * t;
				case Ease.OutBack:
				{
					float u = t - 1f;
					return 1f + (overshoot + 1f) * u * u * u + overshoot * u * u;
				}
				default:
					return t;
			}
		}
	}

	/// <summary>What WaitForCompletion returns: the coroutine waits while the tween lives and is not complete.</summary>
	internal sealed class TweenCompletion : YieldInstruction
	{
		private readonly Tween _tween;

		internal TweenCompletion(Tween tween) { _tween = tween; }

		internal override bool KeepWaiting { get { return _tween.active && !_tween.complete; } }
	}
}
