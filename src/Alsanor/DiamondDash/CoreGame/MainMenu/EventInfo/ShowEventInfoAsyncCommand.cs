/*
 * Starts a coroutine that loads the EventInfoRoot scene additively as a modal, configures it with
 * the given active event and yields on ShowModal. If no root is loaded, it ends without showing
 * anything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.RegularEvents;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo
{
    public class ShowEventInfoAsyncCommand : BaseAsyncCommand
    {
        public Coroutine ExecuteAsync(RegularEventModel activeEvent)
        {
            // Returning the coroutine lets callers yield on the whole load, configure and show
            // sequence.
            return StartCoroutine(Run(activeEvent));
        }

        private IEnumerator Run(RegularEventModel activeEvent)
        {
            LoadModalSceneCommand<EventInfoRoot> getEventInfoCommand
                = CommandFactory.Get<LoadModalSceneCommand<EventInfoRoot>>();

            yield return getEventInfoCommand.ExecuteAsync(LoadSceneMode.Additive);

            var eventInfoRoot = getEventInfoCommand.LoadedSceneRoot;

            if(eventInfoRoot == null)
            {
                yield break;
            }

            eventInfoRoot.Configure(activeEvent);

            yield return getEventInfoCommand.ShowModal();
        }
    }
}
