/*
 * A Unity-serializable list of bundle descriptions, created either from JSON or from a prepared
 * array, and enumerable over its entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    [Serializable]
    public class BundleManifest : ScriptableObject, IEnumerable<BundleInfo>
    {
        [SerializeField]
        private BundleInfo[] i;

        public static BundleManifest Parse(string json)
        {
            var manifest = ScriptableObject.CreateInstance<BundleManifest>();
            // Fields missing from the JSON keep their defaults, which leaves the array null until
            // BundleInfos replaces it.
            JsonUtility.FromJsonOverwrite(json, manifest);
            return manifest;
        }

        public static BundleManifest CreateWith(BundleInfo[] infos)
        {
            BundleManifest manifest = ScriptableObject.CreateInstance<BundleManifest>();
            manifest.i = infos;
            return manifest;
        }

        /// <summary>
        /// Never returns null: a missing array is replaced with an empty one, which is stored for
        /// later calls.
        /// </summary>
        public BundleInfo[] BundleInfos { get { return i ?? (i = new BundleInfo[0]); } }

        public IEnumerator<BundleInfo> GetEnumerator()
        {
            return ((IEnumerable<BundleInfo>)BundleInfos).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
