/*
 * Loads the inbox scene additively on top of the current scenes, configures its root and then
 * shows it as a modal; if no root was loaded, the command ends without showing anything.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Inbox
{
    public class ShowInboxAsyncCommand : BaseAsyncCommand
    {
        public UnityEngine.Coroutine ExecuteAsync()
        {
            return StartCoroutine(Run());
        }
        
        private IEnumerator Run()
        {
            LoadModalSceneCommand<InboxRoot> inboxCommand = CommandFactory.Get<LoadModalSceneCommand<InboxRoot>>();
            yield return inboxCommand.ExecuteAsync(LoadSceneMode.Additive, null);
            InboxRoot inboxRoot = inboxCommand.LoadedSceneRoot;
            if (inboxRoot == null)
            {
                yield break;
            }

            // Configure runs before ShowModal because it registers the signal listeners and draws
            // the first view that the modal then displays.
            inboxRoot.Configure();
            yield return inboxCommand.ShowModal(true);
        }
    }
}
