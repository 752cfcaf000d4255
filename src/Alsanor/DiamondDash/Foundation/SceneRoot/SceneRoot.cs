/*
 * Keeps a static registry that holds at most one live root per concrete scene-root type and lets
 * other code look roots up by type. Each root registers in Awake, throwing if its type is already
 * present, and unregisters in OnDestroy. Every change, including ClearRegistry, dispatches
 * RegistryChangedSignal. Awake also adds a LabelFontsLocalizer and gives the first child Canvas
 * the UI camera if that canvas has none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Foundation.SceneRoot
{
    public abstract class SceneRoot : MonoBehaviour
    {
        public static readonly Signal RegistryChangedSignal = new Signal();
        /// <summary>
        /// Keyed by the exact runtime type from GetType, so asking for a base type does not find a
        /// registered subclass.
        /// </summary>
        private static readonly Dictionary<Type, SceneRoot> _sceneRootRegistry = new Dictionary<Type, SceneRoot>();

        public static Dictionary<Type, SceneRoot>.KeyCollection GetRegisteredTypes()
        {
            // This is a live view of the dictionary keys. Enumerating it while a root registers or
            // unregisters throws InvalidOperationException.
            return _sceneRootRegistry.Keys;
        }

        public static T GetInstance<T>() where T : SceneRoot
        {
            Type type = typeof (T);
            return GetInstance(type) as T;
        }

        public static bool HasInstance<T>() where T : SceneRoot
        {
            Type type = typeof(T);
            var sceneRoot = GetInstance(type);
            // True only when there is an entry for exactly T; a null result fails the type test.
            return sceneRoot is T;
        }

        public static SceneRoot GetInstance(Type type)
        {
            // A type that does not derive from SceneRoot throws, while an unregistered scene-root
            // type simply returns null.
            if (!typeof(SceneRoot).IsAssignableFrom(type))
            {
                throw new UnityException("Type is not a scene root: " + type);
            }
            return _sceneRootRegistry.ContainsKey(type) ? _sceneRootRegistry[type] : null;
        }

        protected virtual void Awake()
        {
            Type type = GetType();

            if (GetInstance(type) != null)
            {
                throw new UnityException("SceneRoot already registered: " + type);
            }

            Register();
            gameObject.AddComponent<LabelFontsLocalizer>();
            AssignUiCamera();
        }

        protected virtual void OnDestroy()
        {
            Unregister();
        }

        private void AssignUiCamera()
        {
            var canvas = GetComponentInChildren<Canvas>();
            // Only a canvas with no camera is filled in, so a camera set in the scene is kept.
            if (canvas != null && canvas.worldCamera == null)
            {
                canvas.worldCamera = DontEverDestroyServices.FindInstance().UiCamera;
            }
        }

        private void Register()
        {
            Type type = GetType();
            _sceneRootRegistry[type] = this;
            RegistryChangedSignal.Dispatch();
        }

        private void Unregister()
        {
            Type type = GetType();
            _sceneRootRegistry.Remove(type);
            RegistryChangedSignal.Dispatch();
        }

        public virtual void OnPostConstruct() {}

        public static void ClearRegistry()
        {
            // The roots are not destroyed here. Their later OnDestroy calls Remove on a missing
            // key, which just returns false.
            _sceneRootRegistry.Clear();
            RegistryChangedSignal.Dispatch();
        }
    }
}
