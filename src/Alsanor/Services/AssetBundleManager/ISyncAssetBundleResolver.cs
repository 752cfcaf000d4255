/*
 * Synchronous asset bundle resolution: the lookups answer directly, TryResolve reports absence
 * through its bool and out parameter, and only a single-URL method is offered.
 */
using System.Collections.Generic;

namespace Alsanor.Services.AssetBundleManager
{
    public interface ISyncAssetBundleResolver
    {
        bool Contains(string bundleName);
        IList<string> GetDependencies(string bundleName);
        IBundleInfo Resolve(string bundleName);
        bool TryResolve(string bundleName, out IBundleInfo bundleInfo);

        string GetUrlForAsset(IBundleInfo bundleInfo, bool cached);
    }
}
