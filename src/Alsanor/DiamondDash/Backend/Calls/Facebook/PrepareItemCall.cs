/*
 * Asks /requests/prepare to set up a request action for a set of recipients. It reads back a list
 * of FbData entries, each holding a digest and its recipients. AcceptItemCall reuses FbData for
 * its own reply.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls.Facebook
{
    public class PrepareItemCall : BackendCall
    {
        [JsonProperty("request_action")]
        private RequestAction _requestAction;

        [JsonProperty("recipients")]
        private string[] _recipients;

        public PrepareItemCall(RequestAction requestAction, string[] recipients)
        {
            _requestAction = requestAction;
            _recipients = recipients;
        }

        public override string BasePath
        {
            get { return "/requests/prepare"; }
        }

        public override bool Mergable
        {
            get { return false; }
        }

        public List<FbData> ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            // Converts the whole parsed body into a list, so the top level of the reply is read as
            // an array of FbData.
            return Response.JsonObject.ToObject<List<FbData>>();
        }

        public class FbData
        {
            [JsonProperty("digest")]
            public string Digest;

            [JsonProperty("recipients")]
            public List<string> Recipients;
        }  
    }
}
