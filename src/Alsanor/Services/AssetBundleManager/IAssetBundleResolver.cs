/*
 * Resolves asset bundle names to IBundleInfo, dependency lists and URLs. The lookups return
 * IEnumerator of their result and can take several steps, while the URL methods answer at once.
 */
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace Alsanor.Services.AssetBundleManager
{
    public interface IAssetBundleResolver
    {
        IEnumerator<bool> Contains(string bundleName);
        IEnumerator<IList<string>> GetDependencies(string bundleName);
        IEnumerator<IBundleInfo> Resolve(string bundleName);
        /// <summary>
        /// Wraps the answer in OptionalResult, the stepped counterpart of the out parameter in
        /// ISyncAssetBundleResolver.TryResolve.
        /// </summary>
        IEnumerator<OptionalResult<IBundleInfo>> TryResolve(string bundleName);

        string GetUrlForAsset(IBundleInfo bundleInfo, bool cached);
        string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached);
    }
}
