using System.Collections;
using UnityEngine;

namespace Alsanor.DiamondDash.Foundation.Commands
{
	/// <summary>
	/// Async command whose Run takes no arguments, so it can be started with ExecuteAsync.
	/// </summary>
	public abstract class AsyncCommand : BaseAsyncCommand
	{
		public abstract IEnumerator Run();

		protected AsyncCommand() : base()
		{
		}

		/// <summary>
		/// Executes the command via a coroutine.
		/// </summary>
		public Coroutine ExecuteAsync()
		{
			// Runs on the injected coroutine runner, so the command needs not be a MonoBehaviour.
			return StartCoroutine(Run());
		}
	}
}
