/*
 * Creates asset bundle managers and hands them out through an IEnumerator<IAssetBundleManager>.
 */
using System.Collections.Generic;
using Alsanor.Services.AssetBundleManager;

namespace PuzzleCore;

public interface IAssetBundleManagerFactory
{
    IEnumerator<IAssetBundleManager> CreateManager();
}
