/*
 * Holds the outcome of a failed session, parsed from a JSON string. Text fields and the retry flag
 * are read first; the nested response becomes a dictionary only when its key holds a JSON object.
 * A later BuildJsonResponseFromString call can set or replace that dictionary, and GetJsonResponse
 * writes it back out as compact text.
 */
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustSessionFailure
    {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public bool WillRetry { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        public AdjustSessionFailure() { }

        public AdjustSessionFailure(string jsonString)
        {
            JSONNode parsedJson = JSON.Parse(jsonString);
            if(parsedJson == null)
            {
                // If parsing yields nothing, all properties stay at their defaults, including
                // WillRetry as false.
                return;
            }

            Adid = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyAdid);
            Message = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyTimestamp);
            // Convert.ToBoolean turns a null string into false and throws FormatException for text
            // other than true or false, in any letter case.
            WillRetry = Convert.ToBoolean(AdjustUtils.GetJsonString(parsedJson, AdjustUtils.KeyWillRetry));

            var jsonResponseNode = parsedJson[AdjustUtils.KeyJsonResponse];
            if(jsonResponseNode == null)
            {
                return;
            }
            
            // A non-object response value leaves JsonResponse null.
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

            // Replaces any previous dictionary rather than merging into it.
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(parsedJson.AsObject, JsonResponse);
        }
        
        public string GetJsonResponse()
        {
            return AdjustUtils.GetJsonResponseCompact(JsonResponse);
        }
    }
}
