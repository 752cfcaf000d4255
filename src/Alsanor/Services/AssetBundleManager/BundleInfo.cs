/*
 * Holds one bundle's manifest entry as raw serialized fields and converts them on read: the hash
 * string is parsed each time Hash128 is read, an empty variant reads as null, and missing
 * dependencies are replaced once by an empty array that is then stored.
 */
using System;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// One bundle's entry in a BundleManifest, serialized with short field names as the manifest is.
    /// </summary>
    [Serializable]
    public class BundleInfo : IBundleInfo
    {
        [SerializeField] private string n;
        [SerializeField] private string h;
        [SerializeField] private uint c;
        [SerializeField] private uint s;
        [SerializeField] private bool l;
        [SerializeField] private string v;
        [SerializeField] private string[] d;

        /// <summary>
        /// Leaves every field at its default, so Name reads null until the fields are filled.
        /// </summary>
        public BundleInfo()
        {
        }

        public BundleInfo(string name, string hash, uint crc, uint size, bool lazyUpdateAllowed, string variant, string[] dependencies)
        {
            n = name;
            h = hash;
            c = crc;
            s = size;
            l = lazyUpdateAllowed;
            v = variant;
            d = dependencies;
        }

        public string Name { get { return n; } }
        public Hash128 Hash128 { get { return Hash128.Parse(h); } }
        public uint CRC { get { return c; } }
        public uint Size { get { return s; } }
        /// <summary>
        /// An empty string and null both come back as null, so callers test for null alone.
        /// </summary>
        public string Variant { get { return string.IsNullOrEmpty(v) ? null : v; } }
        public bool LazyUpdateAllowed { get { return l; } }
        /// <summary>Qualified names of the bundles this one needs; never null.</summary>
        public string[] Dependencies { get { return d ?? (d = new string[0]); } set { d = value; } }
    }
}
