/*
 * Defines a generic pending promise that is resolved with a PromisedT value or rejected with an
 * Exception.
 */
using System.Runtime.CompilerServices;


namespace PuzzleCore
{
	public interface IPendingPromise<PromisedT> : IRejectable
	{
		void Resolve(PromisedT value);
	}
}
