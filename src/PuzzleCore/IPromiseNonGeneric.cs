using System;

namespace PuzzleCore
{
	/// <summary>
	/// A promise that carries no value: callbacks run once it is resolved or rejected.
	/// </summary>
	public interface IPromise
	{
		void Done(Action onResolved, Action<Exception> onRejected);

		void Done(Action onResolved);

		IPromise Catch(Action<Exception> onRejected);

		IPromise Then(Action onResolved);
	}
}
