/*
 * Defines a timer that returns promises for a delay or for predicates over TimeData; Update takes
 * the elapsed delta time.
 */
using System;
using System.Runtime.CompilerServices;

namespace PuzzleCore
{
	public interface IPromiseTimer
	{
		IPromise WaitFor(float seconds);

		IPromise WaitUntil(Func<TimeData, bool> predicate);

		IPromise WaitWhile(Func<TimeData, bool> predicate);

		void Update(float deltaTime);
	}
}
