/*
 * Reports sent life requests to the requests path, placing two string arrays under the keys
 * ask_life and send_life inside one "requests" object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Alsanor.DiamondDash.Backend.Calls {
    public class SentItemCall : BackendCall {
        [JsonProperty("requests")]
        private Dictionary<string, string[]> _requests = new Dictionary<string, string[]>();

        /// <summary>
        /// The arrays are stored by reference, not copied, and a null argument is stored as null.
        /// </summary>
        public SentItemCall(string[] askLife, string[] sendLife) {
            _requests["ask_life"] = askLife;
            _requests["send_life"] = sendLife;
        }


        public override string BasePath {
            get {
                return "/requests/sent";
            }
        }

        public override bool Mergable { get { return false; } }
    }
}
