/*
 * A valueless promise settles only once, either resolved or rejected, and then runs the callbacks
 * stored while it was pending. Then and Catch each return a new promise that settles when this one
 * does, which is how chains are built. PredicateWait holds the state of one timed wait.
 */
using System;
using System.Collections.Generic;

namespace PuzzleCore
{
	/// <summary>
	/// A promise without a value. Callbacks added after it settles run at once; a rejection with
	/// no reject callback is logged.
	/// </summary>
	public class Promise : IPromise, IPendingPromise, IPromiseInfo
	{
		/// <summary>
		/// Every promise draws its id from one shared counter, so the first one created gets 1.
		/// </summary>
		private static int nextId;

		private readonly List<Action> resolveHandlers = new List<Action>();
		private readonly List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();
		private Exception rejectionException;

		public Promise()
		{
			Id = ++nextId;
		}

		public int Id { get; private set; }

		public string Name { get; private set; }

		public PromiseState CurState { get; private set; }

		public IPromise WithName(string name)
		{
			Name = name;
			return this;
		}

		public void Resolve()
		{
			// A promise that has already settled throws instead of settling a second time.
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to resolve a promise that is already in state: " + CurState);
			}
			CurState = PromiseState.Resolved;
			foreach (Action handler in resolveHandlers)
			{
				handler();
			}
			// The handler lists are emptied once settled; a callback added afterwards runs at once
			// through Subscribe.
			resolveHandlers.Clear();
			rejectHandlers.Clear();
		}

		public void Reject(Exception ex)
		{
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to reject a promise that is already in state: " + CurState);
			}
			CurState = PromiseState.Rejected;
			rejectionException = ex;
			// The exception is logged only when no reject callback is waiting at that moment; a
			// callback added later still receives it through Subscribe.
			if (rejectHandlers.Count == 0)
			{
				UnityEngine.Debug.LogException(ex);
			}
			foreach (Action<Exception> handler in rejectHandlers)
			{
				handler(ex);
			}
			resolveHandlers.Clear();
			rejectHandlers.Clear();
		}

		public void Done(Action onResolved, Action<Exception> onRejected)
		{
			Subscribe(onResolved, onRejected);
		}

		public void Done(Action onResolved)
		{
			Subscribe(onResolved, null);
		}

		public IPromise Catch(Action<Exception> onRejected)
		{
			var result = new Promise();
			// The returned promise resolves on either outcome: straight away if this one resolves,
			// or after onRejected handles a rejection.
			Subscribe(result.Resolve, ex =>
			{
				onRejected(ex);
				result.Resolve();
			});
			return result;
		}

		public IPromise Then(Action onResolved)
		{
			var result = new Promise();
			// The returned promise resolves after onResolved has run, and a rejection passes to it
			// unchanged.
			Subscribe(() =>
			{
				onResolved();
				result.Resolve();
			}, result.Reject);
			return result;
		}

		private void Subscribe(Action onResolved, Action<Exception> onRejected)
		{
			// While pending, the callbacks are stored; once settled, only the callback for the
			// outcome runs and the other is discarded.
			switch (CurState)
			{
				case PromiseState.Resolved:
					if (onResolved != null) onResolved();
					break;
				case PromiseState.Rejected:
					if (onRejected != null) onRejected(rejectionException);
					break;
				default:
					if (onResolved != null) resolveHandlers.Add(onResolved);
					if (onRejected != null) rejectHandlers.Add(onRejected);
					break;
			}
		}
	}

	/// <summary>
	/// One wait of a PromiseTimer: the promise to settle and the predicate asked each Update.
	/// </summary>
	public class PredicateWait
	{
		public Func<TimeData, bool> predicate;
		public float timeStarted;
		public IPendingPromise pendingPromise;
		public TimeData timeData;
	}
}
