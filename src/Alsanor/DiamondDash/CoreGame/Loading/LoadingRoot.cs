/*
 * Root of the loading scene. Configure switches between the regular and the purchase loading
 * visuals and starts every particle system.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;

namespace Alsanor.DiamondDash.CoreGame.Loading
{
    public class LoadingRoot : ModalSceneRoot
    {
        [SerializeField]
        private GameObject _regularLoading;

        [SerializeField]
        private GameObject _purchaseLoading;

        [SerializeField]
        private GameObject _background;

        [Inject]
        private CommandFactory _commandFactory;

        [SerializeField]
        private ParticleSystem[] _particleSystems;

        [Inject]
        private CoroutineRunner _coroutineRunner;

        public void Configure( bool isPurchaseLoading = false )
        {
            // Regular loading shows its own visuals plus the background; purchase loading shows
            // only its own visuals and leaves the background hidden.
            _regularLoading.SetActive ( ! isPurchaseLoading );
            _background.SetActive ( ! isPurchaseLoading );
            _purchaseLoading.SetActive ( isPurchaseLoading );
			
            foreach ( var ps in _particleSystems )
                ps.Play();
        }

        /// <summary>
        /// Runs the given enumerator on the injected CoroutineRunner instead of on this component,
        /// and logs each call.
        /// </summary>
        private Coroutine ExecuteAsync( IEnumerator loadEnumerator )
        {
            Debug.Log ( "LoadingRoot.ExecuteAsync" );
            return _coroutineRunner.StartCoroutine ( loadEnumerator );
        }
    }
}
