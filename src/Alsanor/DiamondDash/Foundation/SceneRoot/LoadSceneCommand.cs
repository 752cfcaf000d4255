/*
 * Loads the Unity scene that belongs to a scene-root type and prepares its root component. The
 * scene name is the root type's name without its trailing "Root". Run does nothing if a scene with
 * that name is already loaded. Otherwise it waits for the async load, fetches the root that
 * registered itself in the SceneRoot registry, injects it, calls OnPostConstruct and then the
 * optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Foundation.SceneRoot
{
    public class LoadSceneCommand<TSceneRoot> : BaseAsyncCommand where TSceneRoot : global::Alsanor.DiamondDash.Foundation.SceneRoot.SceneRoot
    {
        public const string SceneRootSuffix = "Root";

        [Inject]
        protected Injector Injector;

        /// <summary>
        /// Set only after a load that gets past the already-loaded check, so an early exit leaves
        /// the earlier value in place.
        /// </summary>
        public TSceneRoot LoadedSceneRoot { get; private set; }

        public Coroutine ExecuteAsync(LoadSceneMode loadSceneMode = LoadSceneMode.Additive, Action<TSceneRoot> onSceneRootLoaded = null)
        {
            return StartCoroutine(Run(loadSceneMode, onSceneRootLoaded));
        }

        public IEnumerator Run(LoadSceneMode loadSceneMode = LoadSceneMode.Additive, Action<TSceneRoot> onSceneRootLoaded = null)
        {
            string sceneName = GetTargetSceneName();
            WooDebug.Log("[UI] Loading: " + sceneName);

            // GetSceneByName searches only loaded scenes and yields a scene with no name when none
            // matches, so a non-empty name means the scene is already loaded.
            if (!string.IsNullOrEmpty(SceneManager.GetSceneByName(sceneName).name))
            {
                WooDebug.Log("A scene with the sceneRoot type '" + typeof(TSceneRoot) +
                             "' are already registered. The new one is canceled.");
                yield break;
            }

            yield return SceneManager.LoadSceneAsync(sceneName, loadSceneMode);

            // The root's Awake has already registered it by the time the load operation completes,
            // which is why the lookup can find it here.
            LoadedSceneRoot = global::Alsanor.DiamondDash.Foundation.SceneRoot.SceneRoot.GetInstance<TSceneRoot>();

            if (LoadedSceneRoot == null)
            {
                throw new UnityException("LoadedSceneRoot was null for " + typeof(TSceneRoot));
            }

            // Injection runs before OnPostConstruct so that overrides of OnPostConstruct can use
            // injected fields. The callback comes last and sees a fully prepared root.
            Injector.Inject(LoadedSceneRoot);
            LoadedSceneRoot.OnPostConstruct();

            if (onSceneRootLoaded != null)
            {
                onSceneRootLoaded(LoadedSceneRoot);
            }

            WooDebug.Log("[UI] Loaded: " + sceneName);
        }

        private static string GetTargetSceneName()
        {
            string typeName = typeof(TSceneRoot).Name;
            // Drops the last four characters without checking what they are, e.g. "MainMenuRoot"
            // becomes "MainMenu". A type name shorter than the suffix makes Substring throw.
            string sceneName = typeName.Substring(0, typeName.Length - SceneRootSuffix.Length);

            return sceneName;
        }
    }
}
