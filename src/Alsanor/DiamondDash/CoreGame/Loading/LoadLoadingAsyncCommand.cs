/*
 * Loads the loading-screen scene through LoadModalSceneCommand, sets it up for a regular or a
 * purchase loading, and shows it as a modal. Run waits for the scene to load and keeps the
 * resulting LoadingRoot in a public field. If no root was loaded, it stops without showing
 * anything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.Loading
{
    public class LoadLoadingAsyncCommand : BaseAsyncCommand
    {
        public LoadingRoot LoadingRoot;

        public Coroutine ExecuteAsync( bool isPurchaseLoading = false )
        {
            return StartCoroutine ( Run ( isPurchaseLoading ) );
        }

        public IEnumerator Run( bool isPurchaseLoading = false )
        {
            var _loadingSceneCommand = CommandFactory.Get<LoadModalSceneCommand<LoadingRoot>> ();

            // A purchase loading is added on top of the open scenes, while a regular loading
            // replaces them all.
            if ( isPurchaseLoading )
            {
                yield return _loadingSceneCommand.ExecuteAsync ( LoadSceneMode.Additive );
            }
            else
            {
                yield return _loadingSceneCommand.ExecuteAsync ( LoadSceneMode.Single );
            }

            LoadingRoot = _loadingSceneCommand.LoadedSceneRoot;
            if ( LoadingRoot == null )
            {
                yield break;
            }

            LoadingRoot.Configure ( isPurchaseLoading );
            // ShowModal is started but not awaited, so Run finishes as soon as the modal begins
            // showing.
            StartCoroutine ( _loadingSceneCommand.ShowModal ( true ) );
        }
    }
}
