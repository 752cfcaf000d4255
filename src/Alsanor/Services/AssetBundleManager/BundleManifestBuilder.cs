/*
 * Collects bundle entries and their dependency lists by qualified name, then produces a
 * BundleManifest in which each entry carries its dependencies. Dependencies can be given when an
 * entry is added or appended one at a time, before or after the entry itself.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    public class BundleManifestBuilder
    {
        private readonly Dictionary<string, BundleInfo> _bundleInfos = new Dictionary<string, BundleInfo>();

        private readonly Dictionary<string, List<string>> _dependencies = new Dictionary<string, List<string>>();

        public BundleManifestBuilder()
        {
        }

        public BundleManifestBuilder AddBundleInfo(AssetBundleName bundleName, string hash, 
										 uint crc, uint size, bool lazyUpdateAllowed = false,
        								IEnumerable<string> dependencies = null)
        {
            // Dictionary.Add throws ArgumentException when the same qualified name is added twice.
            // The hash is kept as given, not taken from the name.
            _bundleInfos.Add(bundleName.QualifiedName, 
				new BundleInfo(bundleName.BaseName, hash, crc, size, lazyUpdateAllowed, bundleName.Variant, null));

            if(dependencies != null)
            {
                // Also throws if AddDependency has already created a list for this name.
                _dependencies.Add(bundleName.QualifiedName, 
                    dependencies.ToList());
            }

            return this;
        }

        public BundleManifestBuilder AddDependency(AssetBundleName bundleName, string dependency)
        {
            List<string> names;

            if(!_dependencies.TryGetValue(bundleName.QualifiedName, out names))
            {
                names = new List<string>();
                _dependencies.Add(bundleName.QualifiedName, names);
            }
                
            names.Add(dependency);
            return this;
        }

		public BundleManifest Build()
		{
            // This is lazy: it runs, and sets each entry's Dependencies, only when ToArray
            // materializes it. Dependencies recorded for names never added as entries are dropped.
            var infos = _bundleInfos.Select(kv =>
                {
                    kv.Value.Dependencies = GetDependecies(kv.Key);
                    return kv.Value;
                });

			return 
                BundleManifest.CreateWith(infos.ToArray());
        }

		private string[] GetDependecies(string qualifiedName)
		{
		    List<string> deps;
		    // Entries with no recorded dependencies get an empty array, not null.
		    return _dependencies.TryGetValue(qualifiedName, out deps) ? deps.ToArray() : new string[0];
		}
	}
}
