namespace Alsanor.DiamondDash.CoreGame.Ingame
{
    using System;
    using System.Collections.Generic;
    using PuzzleCore;
    using UnityEngine;

    /// <summary>
    ///     Class  to handle the process of loading and unloading prefabs using a resource pool,
    ///     that will make sure to not load a prefab more than once.
    ///     THIS SHOULD BE THE ONLY CLASS DOING PREFAB INSTANTIATION.
    ///     If you find another class doing the instantiation it has to be changed.
    /// </summary>
    public static class PrefabLoader
    {
        /// <summary>
        /// Cache keyed by id plus type name, so one prefab id can hold both a GameObject entry and
        /// one entry per component type.
        /// </summary>
        private static readonly Dictionary<string, object> pool = new Dictionary<string, object>();

        private static readonly Dictionary<string, IProxy> proxyPool = new Dictionary<string, IProxy>();

        /// <summary>
        /// When true, proxies load their asset right away; when false, they are handed out unloaded
        /// and shared per key.
        /// </summary>
        public static bool loadProxiesImmediately = true;

        private static bool isLoadingProxies;

        public static AssetProxy<GameObject> LoadLater(string id)
        {
            return LoadLater<GameObject>(id);
        }

        public static AssetProxy<T> LoadLater<T>(string id) where T : UnityEngine.Object
        {
            if (loadProxiesImmediately)
            {
                var result = new AssetProxy<T> {assetId = id};
                result.SetAsset(Load<T>(id));
                return result;
            }


            var key = GetKey(id, typeof(T));

            IProxy proxy;
            // Returns the same proxy instance for every later request with that id and type.
            if (!proxyPool.TryGetValue(key, out proxy))
            {
                var asset = new AssetProxy<T> {assetId = id};
                proxyPool[key] = asset;
                return asset;
            }

            // Always succeeds, because the key includes typeof(T) and only an AssetProxy<T> is
            // ever stored under it.
            return (AssetProxy<T>) proxy;
        }

        /// <summary>
        ///     Return a prefab from the pool. If it is not in the pool, load it first...
        /// </summary>
        /// <param name="id">The resource path</param>
        /// <returns></returns>
        public static GameObject Load(string id)
        {
            return Load<GameObject>(id);
        }

        public static T Load<T>(string id) where T : UnityEngine.Object
        {
            object obj;
            var key = GetKey(id, typeof(T));
            // Only successful lookups are cached, so a missing key throws again on each call.
            if (!pool.TryGetValue(key, out obj))
            {
                var prefab = PrefabCollection.ObjectByKey(id);

                if (prefab == null)
                    throw new KeyNotFoundException("Prefab with key " + key + " is not existing.");

                // Tries the prefab itself as T first, which covers T = GameObject; otherwise it
                // looks up a component on the prefab.
                var component = prefab as T ?? prefab.GetComponent<T>();

                if (component == null)
                    throw new MissingComponentException("Prefab with key " + key +
                                                        " does not contain a component of type " + typeof(T).Name);

                pool[key] = obj = component;
            }

            // Return from the pool
            return (T) obj;
        }

        private static string GetKey(string id, Type type)
        {
            // For example, id "Gem" with a GameObject type gives the key
            // "GemUnityEngine.GameObject".
            return id + type;
        }

        /// <summary>
        ///     Removes the prefab from pool. The garbage collector is looking, if the other resource can delete
        ///     the previous prefab, to free additional memory...
        /// </summary>
        public static void Release(string id)
        {
            // Removes by the raw id, which never matches the combined cache key, so no cached
            // entry is removed here.
            pool.Remove(id);
        }

        /// <summary>
        ///     Create an instance from a prefab and move it to the parent game object. All data is stored in the memory!
        /// </summary>
        public static GameObject CreateGameObject(GameObject prefab, GameObject parent)
        {
            var go = UnityEngine.Object.Instantiate(prefab);
            // Passing false keeps local values, so the prefab's own local transform applies under
            // the new parent.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        ///     Load a prefab from a given path, create an instance and move it to the parent object...
        ///     Instantiate is called to create the instance.
        /// </summary>
        public static GameObject CreateGameObject(string prefabPath, GameObject parent)
        {
            var prefab = Load<GameObject>(prefabPath);
            var go = UnityEngine.Object.Instantiate(prefab);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static GameObject CreateGameObject(GameObject prefab, GameObject parent, Vector3 localPosition,
            Quaternion localRotation = default(Quaternion))
        {
            var go = UnityEngine.Object.Instantiate(prefab);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            // The default Quaternion is all zeros rather than identity, so callers who leave it
            // out get a zero rotation.
            go.transform.localRotation = localRotation;
            return go;
        }

        public static GameObject CreateGameObject(string prefabPath, GameObject parent, Vector3 localPosition,
            Quaternion localRotation = default(Quaternion))
        {
            var prefab = Load<GameObject>(prefabPath);
            var go = UnityEngine.Object.Instantiate(prefab);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            go.transform.localRotation = localRotation;
            return go;
        }

        public static T Create<T>(GameObject parent) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        public static T Create<T>(T prefab, GameObject parent) where T : Component
        {
            var createdObject = UnityEngine.Object.Instantiate(prefab);
            createdObject.transform.SetParent(parent.transform, false);
            return createdObject;
        }

        public static T Create<T>(string prefabPath, GameObject parent, Vector3 localPosition,
            Quaternion localRotation = default(Quaternion)) where T : Component
        {
            // Any failure, including one from a null parent, is logged and null is returned
            // instead of an exception.
            try
            {
                var prefab = Load<T>(prefabPath);
                var createdObject = UnityEngine.Object.Instantiate(prefab);
                createdObject.transform.SetParent(parent.transform, false);
                createdObject.transform.localPosition = localPosition;
                createdObject.transform.localRotation = localRotation;
                return createdObject;
            }
            catch
            {
                Debug.LogError("Failed to load prefab " + prefabPath);
                return null;
            }
        }

        public static T Create<T>(string prefabPath, string defaultPrefabPath, GameObject parent,
            Vector3 localPosition, Quaternion localRotation = default(Quaternion)) where T : MonoBehaviour
        {
            T prefab;
            try
            {
                prefab = Load<T>(prefabPath);
            }
            catch
            {
                // The fallback is not wrapped in a try block, so if the default path also fails,
                // that exception reaches the caller.
                prefab = Load<T>(defaultPrefabPath);
            }

            var createdObject = UnityEngine.Object.Instantiate(prefab);
            createdObject.transform.SetParent(parent.transform, false);
            createdObject.transform.localPosition = localPosition;
            createdObject.transform.localRotation = localRotation;
            return createdObject;
        }

        public static T Create<T>(T prefab, GameObject parent, Vector3 localPosition,
            Quaternion localRotation = default(Quaternion)) where T : MonoBehaviour
        {
            var createdObject = UnityEngine.Object.Instantiate(prefab);
            createdObject.transform.SetParent(parent.transform, false);
            createdObject.transform.localPosition = localPosition;
            createdObject.transform.localRotation = localRotation;
            return createdObject;
        }

        /// <summary>
        ///     Destroys all children of the given GameObject / MonoBehaviour.
        /// </summary>
        public static void DestroyChildren(GameObject gameObject)
        {
            // The destruction is deferred, so the children are still present for the rest of this
            // frame.
            foreach (Transform child in gameObject.transform) UnityEngine.Object.Destroy(child.gameObject);
        }

        /// <summary>
        ///     Destroys all children of the given GameObject / MonoBehaviour.
        /// </summary>
        public static void DestroyChildren(MonoBehaviour view)
        {
            foreach (Transform child in view.transform) UnityEngine.Object.Destroy(child.gameObject);
        }

        public static void Destroy(GameObject gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        public static void Destroy(MonoBehaviour view)
        {
            UnityEngine.Object.Destroy(view.gameObject);
        }

        public static void DeleteChildren(GameObject parent)
        {
            foreach (Transform child in parent.transform) UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
