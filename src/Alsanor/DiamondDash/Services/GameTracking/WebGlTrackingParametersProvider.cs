/*
 * Adds the WebGL session id to the common tracking parameters. The extra parameters arrive through
 * WebGLBridge as a JSON string and are parsed once, when the provider is constructed.
 * AddParametersTo writes the base keys first and sid after them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.GameTracking
{
    public class WebGlTrackingParametersProvider : TrackingParametersProvider
    {
        protected readonly WebGlTrackingParameters parameters;

        public WebGlTrackingParametersProvider()
        {
            parameters = GetTrackingParameters();
        }

        private static WebGlTrackingParameters GetTrackingParameters()
        {
            var extraTrackingParameters = WebGLBridge.GetExtraTrackingParams();
            // A null or empty string leaves parameters null. After that, every AddParametersTo
            // call logs a warning instead of writing sid.
            if (!string.IsNullOrEmpty(extraTrackingParameters))
            {
                return JsonConvert.DeserializeObject<WebGlTrackingParameters>(extraTrackingParameters);
            }
            return null;
        }

        public override void AddParametersTo(Dictionary<string, object> data)
        {
            base.AddParametersTo(data);

            if (parameters != null)
            {
                data["sid"] = parameters.SessionId;
            }
            else
            {
                WooDebug.LogWarning("missing EXTRA_TRACKING_PARAMS", null);
            }
        }

        protected class WebGlTrackingParameters
        {
            [JsonProperty("session")] public string SessionId;
        }
    }
}
