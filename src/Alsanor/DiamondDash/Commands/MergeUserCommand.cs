/*
 * Asks the backend to merge the local device user into the signed-in user and exposes the outcome
 * through Successful.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Commands
{
    public class MergeUserCommand : BackendAsyncCommand
    {
        /// <summary>
        /// A response code of 400 is treated as the merge being refused and is logged with both
        /// user ids.
        /// </summary>
        private const long Failure = 400L;

        [Inject] private IBackend        _backend;
        [Inject] private CommandFactory  _commandFactory;
        
        public bool Successful { get; private set; }

        public override IEnumerator Run(TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait)
        {
            var mergeUserCall = new MergeUserCall(_backend.GetDeviceId());
            yield return _backend.Request(mergeUserCall, timeoutBehaviourType);
            
            if (mergeUserCall.Response.ResponseCode == Failure)
            {
                // Merger has failed
                Debug.LogError("Backend faild to merge a local user '" + _backend.GetDeviceId() + "' to fb user'" + _backend.GetUserId() + "'");
                yield break;
            }

            // Other errors end the command without logging.
            if (mergeUserCall.IsError)
            {
                yield break;
            }

            // Successful is set to true only when neither check ended the command. The property is
            // not cleared at the start of Run.
            Successful = true;
        }
    }
}
