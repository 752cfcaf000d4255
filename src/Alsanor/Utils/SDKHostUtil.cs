using UnityEngine;

namespace Alsanor.Utils
{
    /// <summary>
    /// This class provides utility methods to create game objects as MonoBehaviour that will not be destroyed on load.
    /// </summary>
    public class SDKHostUtil
    {
        /// <summary>
        /// This component will be added to game object that have to be kept after load
        /// </summary>
        public class DontDestroyOnLoad : MonoBehaviour
        {
            /// <summary>
            /// Runs when the component is added to an active object, which marks the whole object
            /// as kept across scene loads.
            /// </summary>
            private void Awake()
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Create a MonoBehaviour on game object, that will not be destroyed on load
        /// </summary>
        /// <param name="name">Host name. Usefull to make distinguish between hosts, especially in debug</param>
        /// <returns>The MonoBehaviour created on game object that will not be destroyed on load</returns>
        public static MonoBehaviour CreateHost(string name)
        {
            // Reuses an object found by name, so repeated calls with one name return the same
            // host. GameObject.Find only sees active objects.
            var host = GameObject.Find(name) ?? new GameObject {name = name};
            // Adds the component only once, even over many calls.
            if (host.GetComponent<DontDestroyOnLoad>() == null)
            {
                host.AddComponent<DontDestroyOnLoad>();
            }

            return host.GetComponent<DontDestroyOnLoad>();
        }
    }
}
