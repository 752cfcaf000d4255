/*
 * Describes a backend request to the "/terms" path whose JSON body carries the secret and version
 * given to the constructor, and marks the call as mergable.
 */
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class TermsCall : BackendCall
    {
        [JsonProperty("secret")]
        private string _secret;

        [JsonProperty("version")]
        private long _version;

        public TermsCall(string secret, long version)
        {
            _secret = secret;
            _version = version;
        }

        public override string BasePath => "/terms";

        public override bool Mergable => true;
    }
}
