/*
 * Extends IEnumerator with an EnumerationContext, a continuation getter, hooks to test for and
 * handle an exception, and a Finally step.
 */
using System;
using System.Collections;
using Alsanor.Coroutines;

namespace Alsanor.Coroutines
{
	public interface IYieldOperation : System.Collections.IEnumerator
	{
		EnumerationContext Context { get; }

		object GetContinuation ();

		bool HandlesException (System.Exception e);

		object HandleException (System.Exception e);

		void Finally ();
	}
}
