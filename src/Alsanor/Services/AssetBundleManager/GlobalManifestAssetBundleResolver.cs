/*
 * Builds download URLs for the asset bundles listed in a manifest, using either one origin server
 * or a list of CDN mirrors. The constructor makes every base URL end in a slash, so later string
 * building never has to check for one. Both lookup methods go through BuildUrl, which writes the
 * base, the platform name, an optional folder and the bundle's file name, in that order. Cached
 * requests use the CDN bases and uncached requests use the origin.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    public class GlobalManifestAssetBundleResolver : BundleManifestResolver
    {
        private readonly string _originBaseUrl;
        private readonly string _folder;
        private readonly string[] _cdnBaseUrls;

        public GlobalManifestAssetBundleResolver(string originBaseUrl,
                                                 string[] cdnBaseUrls,
                                                 BundleManifest manifest,
                                                 string folder = null,
                                                 IEnumerable<string> activeVariants = null) : base(manifest, activeVariants)
        {
            // The bases are normalised once here so BuildUrl can append paths directly to them. A
            // null array or a null entry would throw.
            _cdnBaseUrls = NormaliseBaseUrls(cdnBaseUrls);
            _originBaseUrl = originBaseUrl.EndsWith("/") ? originBaseUrl : originBaseUrl + '/';
            _folder = folder;
        }

        public override string GetUrlForAsset(IBundleInfo bundleInfo, bool cached)
        {
            // A single URL only ever uses the first CDN base, so an empty CDN array makes this
            // index throw.
            return cached ? BuildUrl(_cdnBaseUrls[0], bundleInfo) : BuildUrl(_originBaseUrl, bundleInfo);
        }

        public override string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached)
        {
            if (cached)
            {
                var res = new string[_cdnBaseUrls.Length];

                // The results follow the order of the CDN array, with one URL for each base.
                for (int i = 0; i < _cdnBaseUrls.Length; i++)
                {
                    res[i] = BuildUrl(_cdnBaseUrls[i], bundleInfo);
                }

                return res;
            }

            return new[] { BuildUrl(_originBaseUrl, bundleInfo) };
        }

        private static string[] NormaliseBaseUrls(string[] cdnBaseUrls)
        {
            string[] res = new string[cdnBaseUrls.Length];

            for (int i = 0; i < cdnBaseUrls.Length; i++)
            {
                string url = cdnBaseUrls[i];
                res[i] = url.EndsWith("/") ? url : url + '/';
            }

            return res;
        }

        private string BuildUrl(string baseUrl, IBundleInfo bundleInfo)
        {
            // With base "host/", folder "f", name "a", hash "h" and variant "hd", the result is
            // "host/<platform>/f/a_h.hd".
            var builder = new StringBuilder(baseUrl).Append(Platform.GetPlatformName())
                                                    .Append('/');

            if (!string.IsNullOrEmpty(_folder))
            {
                builder.Append(_folder).Append('/');
            }

            AppendFilePath(builder, bundleInfo);

            return builder.ToString();
        }

        private static void AppendFilePath(StringBuilder builder, IBundleInfo bundleInfo)
        {
            builder.Append(bundleInfo.Name)
                   .Append('_')
                   .Append(bundleInfo.Hash128);

            if (!string.IsNullOrEmpty(bundleInfo.Variant))
            {
                builder.Append('.').Append(bundleInfo.Variant);
            }
        }

        /// <summary>
        /// Reads the hash recorded for this bundle name from the _bundles lookup inherited from the
        /// base class.
        /// </summary>
        private Hash128 GetAssetBundleHash(AssetBundleName bundleName)
        {
            return _bundles[bundleName].Hash128;
        }
    }
}
