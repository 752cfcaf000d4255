/*
 * Holds the bundle manager settings read from JSON: an account, an environment, and whether to use
 * the config service. The origin, CDN and fallback CDN base URLs are derived from the account and
 * environment. They are excluded from serialization, and each ends with a slash.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Alsanor.Services.AssetBundleManager
{
    public class BundleManagerConfig
    {
        /// <summary>
        /// A shared default instance with every setting unset.
        /// </summary>
        public static BundleManagerConfig DontStrip = new BundleManagerConfig();

        public BundleManagerConfig() {

        }

        public static BundleManagerConfig Parse(string json)
        {
            return JsonConvert.DeserializeObject<BundleManagerConfig>(json);
        }

        [JsonIgnore]
        public string OriginBaseUrl { get { return string.Format("https://s3.amazonaws.com/cdn-service-production/{0}/{1}/", SBSAccount, Environment); } }
        [JsonIgnore]
        public string CdnBaseUrl { get { return string.Format("https://cdn.example/{0}/{1}/", SBSAccount, Environment); } }
        [JsonIgnore]
        public string FallbackCdnBaseUrl { get { return string.Format("https://cdn-2nd.example/{0}/{1}/", SBSAccount, Environment); } }
        [JsonProperty]
        public string SBSAccount { get; set; }
        [JsonProperty]
        public string Environment { get; set; }
        [JsonProperty]
        public bool UseConfigService { get; set; }
    }
}
