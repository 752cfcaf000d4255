/*
 * Holds the outcome of a successfully tracked event, read from a JSON string through AdjustUtils
 * key lookups. The parsing constructor fills the text properties first and creates JsonResponse
 * only when the response key holds a JSON object, so JsonResponse can be null while the other
 * fields are set. BuildJsonResponseFromString can fill or replace it later.
 */
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEventSuccess
    {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public string EventToken { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        public AdjustEventSuccess() { }

        public AdjustEventSuccess(string jsonString)
        {
            JSONNode parsedJson = JSON.Parse(jsonString);
            // Unparseable text leaves every property at its default null.
            if(parsedJson == null)
            {
                return;
            }

            Adid = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyAdid);
            Message = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyTimestamp);
            EventToken = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyEventToken);
            
            var jsonResponseNode = parsedJson[AdjustUtils.KeyJsonResponse];
            if(jsonResponseNode == null)
            {
                return;
            }
            
            // A response value with no object form also leaves JsonResponse null, not empty.
            if(jsonResponseNode.AsObject == null)
            {
                return;
            }

            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, JsonResponse);
        }

        public void BuildJsonResponseFromString(string jsonResponseString)
        {
            var parsedJson = JSON.Parse(jsonResponseString);
            if(parsedJson == null)
            {
                return;
            }

            // Each call discards any earlier dictionary and fills a new one.
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(parsedJson.AsObject, JsonResponse);
        }
        
        public string GetJsonResponse()
        {
            // Turns the stored dictionary back into compact JSON text.
            return AdjustUtils.GetJsonResponseCompact(JsonResponse);
        }
    }
}
