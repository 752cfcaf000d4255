/*
 * Accepts a list of incoming requests by posting them to /requests/accept; the call is never
 * merged. The reply lists the accepted ids together with request data in the same FbData shape
 * that PrepareItemCall returns.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls.Facebook
{
    public class AcceptItemCall : BackendCall
    {

        [JsonProperty("requests")]
        private List<AcceptRequest> _requestList;

        public AcceptItemCall(List<AcceptRequest> requestList)
        {
            // Only the list reference is stored, so changes made to that list before the call is
            // serialized show up in the request body.
            _requestList = requestList;
        }

        public override string BasePath
        {
            get { return "/requests/accept"; }
        }

        public override bool Mergable
        {
            get { return false; }
        }

        public AcceptResponse ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            return Response.JsonObject.ToObject<AcceptResponse>();
        }


        public class AcceptResponse
        {
            [JsonProperty("accepted")]
            public List<string> AcceptedList;

            [JsonProperty("requests")]
            public List<PrepareItemCall.FbData> FbDataList;
        } 
      
        /// <summary>
        /// One entry per request: its id, sender, digest and a can_respond flag, each written under
        /// its own JSON key.
        /// </summary>
        public class AcceptRequest
        {
            [JsonProperty("id")]
            public string Id;

            [JsonProperty("sender")]
            public string Sender;

            [JsonProperty("digest")]
            public string Digest;

            [JsonProperty("can_respond")]
            public bool CanRespond;
        }


    }
}
