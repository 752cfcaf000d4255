/*
 * Lets commands, which are plain objects rather than MonoBehaviours, start coroutines by handing
 * them to the injected CoroutineRunner.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;

namespace Alsanor.DiamondDash.Foundation.Commands
{
    public abstract class BaseAsyncCommand : BaseCommand
    {
        /// <summary>
        /// Must be injected before StartCoroutine is called; CommandFactory.Get does this when it
        /// creates the command.
        /// </summary>
        [Inject] protected CoroutineRunner CoroutineRunner;

        protected BaseAsyncCommand() : base()
        {
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.StartRoutine(routine);
        }
    }
}
