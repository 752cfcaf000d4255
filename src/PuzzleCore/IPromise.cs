/*
 * Defines a generic promise contract in which Done ends a chain, Catch attaches rejection
 * handling, and the Then overloads chain to another generic promise, to a non-generic IPromise, to
 * a side-effect action or to a plain value transform. ThenAll and ThenRace take a function that
 * turns the resolved value into several promises.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace PuzzleCore
{
	public interface IPromise<PromisedT>
	{
		/// <summary>
		/// Returns an IPromise&lt;PromisedT&gt;, so a name can be attached in the middle of a
		/// fluent chain.
		/// </summary>
		IPromise<PromisedT> WithName (string name);

		void Done (Action<PromisedT> onResolved, Action<Exception> onRejected);

		void Done (Action<PromisedT> onResolved);

		void Done ();

		IPromise<PromisedT> Catch (Action<Exception> onRejected);

		IPromise<ConvertedT> Then<ConvertedT> (Func<PromisedT, IPromise<ConvertedT>> onResolved);

		IPromise Then (Func<PromisedT, IPromise> onResolved);

		IPromise<PromisedT> Then (Action<PromisedT> onResolved);

		/// <summary>
		/// These three overloads mirror the ones above but also take a rejection handler in the
		/// same call.
		/// </summary>
		IPromise<ConvertedT> Then<ConvertedT> (Func<PromisedT, IPromise<ConvertedT>> onResolved, Action<Exception> onRejected);

		IPromise Then (Func<PromisedT, IPromise> onResolved, Action<Exception> onRejected);

		IPromise<PromisedT> Then (Action<PromisedT> onResolved, Action<Exception> onRejected);

		/// <summary>
		/// Maps the resolved value synchronously to a ConvertedT, with no intermediate promise.
		/// </summary>
		IPromise<ConvertedT> Then<ConvertedT> (Func<PromisedT, ConvertedT> transform);

		/// <summary>
		/// Obsolete; it has the same signature as the transforming Then above, which replaces it.
		/// </summary>
		[ObsoleteAttribute("Use Then instead")]
		IPromise<ConvertedT> Transform<ConvertedT> (Func<PromisedT, ConvertedT> transform);

		/// <summary>
		/// Collects the results of every produced promise into an IEnumerable&lt;ConvertedT&gt;.
		/// </summary>
		IPromise<IEnumerable<ConvertedT>> ThenAll<ConvertedT> (Func<PromisedT, IEnumerable<IPromise<ConvertedT>>> chain);

		IPromise ThenAll (Func<PromisedT, IEnumerable<IPromise>> chain);

		/// <summary>
		/// Unlike ThenAll, returns a single ConvertedT from the produced promises rather than a
		/// collection.
		/// </summary>
		IPromise<ConvertedT> ThenRace<ConvertedT> (Func<PromisedT, IEnumerable<IPromise<ConvertedT>>> chain);

		IPromise ThenRace (Func<PromisedT, IEnumerable<IPromise>> chain);
	}
}
