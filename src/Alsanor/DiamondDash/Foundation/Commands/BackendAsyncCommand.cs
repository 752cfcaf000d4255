/*
 * Base for commands whose Run takes a timeout behaviour. ExecuteAsync starts Run on the injected
 * coroutine runner, passing the same timeout behaviour, which defaults to Wait.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;

namespace Alsanor.DiamondDash.Foundation.Commands
{
	public abstract class BackendAsyncCommand : BaseAsyncCommand
	{
		public abstract IEnumerator Run(TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait);

		protected BackendAsyncCommand() : base()
		{
		}

		/// <summary>
		/// Executes the command via a coroutine.
		/// </summary>
		public Coroutine ExecuteAsync(TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait)
		{
			// The returned Coroutine can be yielded on to wait for completion or ignored to run in
			// the background.
			return StartCoroutine(Run(timeoutBehaviourType));
		}
	}
}
