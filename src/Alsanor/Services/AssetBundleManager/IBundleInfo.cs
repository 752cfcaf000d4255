using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Contains all relevant informat for an bundle
    /// </summary>
    public interface IBundleInfo
    {
        string Name { get; }

        /// <summary>
        /// Hash128 and CRC have the types Unity's bundle download APIs take for version and
        /// checksum.
        /// </summary>
        Hash128 Hash128 { get; }

        uint CRC { get; }

        uint Size { get; }

        string Variant { get; }

        bool LazyUpdateAllowed { get; }
    }
}
