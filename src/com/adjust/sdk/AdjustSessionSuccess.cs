/*
 * Holds the outcome of a successful session, read from a JSON string with AdjustUtils key lookups.
 * Adid, Message and Timestamp are set before the response is examined, so they survive even when
 * JsonResponse stays null because the response key is absent or not an object.
 * BuildJsonResponseFromString can supply the dictionary afterwards.
 */
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustSessionSuccess
    {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        public AdjustSessionSuccess() { }

        public AdjustSessionSuccess(string jsonString)
        {
            JSONNode parsedJson = JSON.Parse(jsonString);
            if(parsedJson == null)
            {
                // Failed parsing returns before any property is set.
                return;
            }

            Adid = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyAdid);
            Message = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyTimestamp);

            var jsonResponseNode = parsedJson[AdjustUtils.KeyJsonResponse];
            if(jsonResponseNode == null)
            {
                return;
            }

            // Only an object-valued response produces a dictionary.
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

            // A fresh dictionary is created on each call, dropping the earlier one.
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(parsedJson.AsObject, JsonResponse);
        }
        
        public string GetJsonResponse()
        {
            return AdjustUtils.GetJsonResponseCompact(JsonResponse);
        }
    }
}
