// Stand-in for Unity's coroutine scheduling: Coroutine, YieldInstruction, WaitForSeconds(Realtime), WaitUntil/WaitWhile, WaitForEndOfFrame, CustomYieldInstruction, nested IEnumerators.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		internal virtual bool KeepWaiting { get { return false; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly MonoBehaviour _owner;
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private object _waitingOn;
		private float _resumeAt;
		private bool _stepping;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			Routine = routine;
			_stack.Push(routine);
		}

		internal IEnumerator Routine { get; }

		internal bool Finished { get; private set; }

		internal int LastFrame { get; private set; } = -1;

		internal override bool KeepWaiting { get { return !Finished; } }

		internal void Stop()
		{
			Finished = true;
			_stack.Clear();
		}

		internal void Step()
		{
			if (Finished || _stepping || LastFrame == Time.frameCount) return;
			LastFrame = Time.frameCount;
			if (_waitingOn is WaitForSeconds ? Time.time + 1e-5f < _resumeAt : _waitingOn != null && Waiting(_waitingOn)) return;
			_waitingOn = null;
			_stepping = true;
			try
			{
				while (_stack.Count > 0 && !Finished)
				{
					IEnumerator top = _stack.Peek();
					bool moved;
					try
					{
						moved = top.MoveNext();
					}
					catch (Exception e)
					{
						Stop();
						PlayerLoop.Report(e);
						return;
					}
					if (Finished) return; // stopped by its own step
					if (!moved)
					{
						_stack.Pop();
						continue;
					}
					object current = top.Current;
					if (current is IEnumerator nested)
					{
						_stack.Push(nested);
						continue;
					}
					if (current is WaitForSeconds wait) _resumeAt = Time.time + wait.Seconds;
					_waitingOn = current;
					return;
				}
				if (_stack.Count == 0) Finished = true;
			}
			finally
			{
				_stepping = false;
			}
		}

		private static bool Waiting(object instruction)
		{
			switch (instruction)
			{
				case YieldInstruction y: return y.KeepWaiting;
				case CustomYieldInstruction c: return c.keepWaiting;
				default: return false;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		public WaitForSeconds(float seconds) { Seconds = seconds; }

		/// <summary>The coroutine that yields it keeps the end time, so one instance can be shared.</summary>
		internal float Seconds { get; }
	}

	/// <summary>
	/// Treated like yielding null here: the coroutine resumes on its next step, a frame later, not
	/// at the end of the current frame as in Unity.
	/// </summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// Also resumes on the next step, rather than after the next physics update as in Unity.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float _end = -1f;

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (_end < 0f) _end = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup + 1e-5f >= _end) { _end = -1f; return false; }
				return true;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;

		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }

		public override bool keepWaiting { get { return !_predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;

		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }

		public override bool keepWaiting { get { return _predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		private bool _isDone;

		public bool isDone { get { return _isDone; } }

		/// <summary>
		/// Jumps from 0 to 1 on completion; Unity reports progress in between.
		/// </summary>
		public float progress { get { return _isDone ? 1f : 0f; } }

		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }

		public event Action<AsyncOperation> completed;

		internal override bool KeepWaiting { get { return !_isDone; } }

		internal void Complete()
		{
			_isDone = true;
			completed?.Invoke(this);
		}
	}
}
