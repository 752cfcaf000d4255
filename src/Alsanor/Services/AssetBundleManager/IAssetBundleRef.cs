using System;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Implements IDisposable, so each holder disposes the ref when done with it.
    /// </summary>
    public interface IAssetBundleRef : IDisposable
    {
        //Should only be used when IsLoaded evaluates to true
        AssetBundle AssetBundle { get; }

        // Whether manager needs to load assetbundle from local or from cdn.
        bool NeedsLoading { get; }

        // Whether manager finishes loading this assetbundle. It means that download is done and assetbundle is loaded from
        // memory, so that it is ready to use.
        bool IsLoaded { get; }

        // Whether loading assetbundle is failed or not.
        bool HasLoadingFailed { get; }

        // Returns exception object when this ref is failed to load assetbundle, otherwise returns null.
        Exception FailedReason { get; }

        //Use to get information about the BundleCluster
        IBundleInfo BundleInfo { get; }

        /// <summary>
        /// This is the URI of the bundle this ref points to.
        /// </summary>
        string BundleURI { get; }

        /// <summary>
        /// e defaults to null, so a failure can be marked without an exception. Check
        /// HasLoadingFailed, not FailedReason, for the failed state.
        /// </summary>
        void MarkLoadingFailed(Exception e = null);

        void MarkLoading();
    }
}
