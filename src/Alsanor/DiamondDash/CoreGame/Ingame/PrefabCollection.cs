/*
 * Scene-wide lookup from string keys to prefabs assigned in the Inspector. Awake stores the latest
 * instance in a static property, and the static ObjectByKey goes through that instance.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame
{
    using System;
    using UnityEngine;

    public class PrefabCollection : MonoBehaviour
    {
        [Tooltip("A list of all available prefabs in a key, value paired object")] [SerializeField]
        private PrefabKeyValue[] _availablePrefabs;

        public static PrefabCollection Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public bool HasKey(string key)
        {
            // Linear scan; when keys are duplicated, the first entry wins here and in
            // GetObjectByKey.
            for (var i = 0; i < _availablePrefabs.Length; i++)
                if (_availablePrefabs[i].Key == key)
                    return true;

            return false;
        }

        public GameObject GetObjectByKey(string key)
        {
            for (var i = 0; i < _availablePrefabs.Length; i++)
                if (_availablePrefabs[i].Key == key)
                    return _availablePrefabs[i].Prefab;

            return null;
        }

        public static GameObject ObjectByKey(string key)
        {
            // Throws when no PrefabCollection has run Awake yet; an unknown key still yields null
            // rather than an exception.
            if (Instance == null)
                throw new NullReferenceException(
                    "PrefabCollection instance not found - have you added an PrefabCollection to your scene?");

            return Instance.GetObjectByKey(key);
        }

        [Serializable]
        public class PrefabKeyValue
        {
            public string Key;

            public GameObject Prefab;
        }
    }
}
