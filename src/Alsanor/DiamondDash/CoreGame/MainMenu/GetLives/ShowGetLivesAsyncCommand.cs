/*
 * Starts a coroutine that loads the GetLivesRoot scene additively as a modal, configures it and
 * yields on ShowModal. If loading yields no root, it ends without showing anything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.GetLives
{
    public class ShowGetLivesAsyncCommand : BaseAsyncCommand
    {
        public Coroutine ExecuteAsync()
        {
            // Callers can yield on the returned coroutine to wait for the whole sequence.
            return StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            LoadModalSceneCommand<GetLivesRoot> getLivesCommand
                = CommandFactory.Get<LoadModalSceneCommand<GetLivesRoot>>();

            yield return getLivesCommand.ExecuteAsync(LoadSceneMode.Additive);

            var getLivesRoot = getLivesCommand.LoadedSceneRoot;

            if(getLivesRoot == null)
            {
                yield break;
            }

            getLivesRoot.Configure();

            yield return getLivesCommand.ShowModal();
        }
    }
}
