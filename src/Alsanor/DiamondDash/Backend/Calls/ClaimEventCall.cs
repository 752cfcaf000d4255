/*
 * Sends one event id to /events/tutorial to claim the event; the call is never merged, and the
 * reply is read as a single message string.
 */
using Newtonsoft.Json;
using System;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class ClaimEventCall : BackendCall
    {
        [JsonProperty("id")]
        private string _eventId;

        public ClaimEventCall(string eventId)
        {
            _eventId = eventId;
        }

        public override string BasePath
        {
            get { return "/events/tutorial"; }
        }

        public override bool Mergable
        {
            get { return false; }
        }

        public ClaimEventResponse ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            // Maps the whole body onto the response type; call this only after a successful
            // response, since it throws on errors.
            return Response.JsonObject.ToObject<ClaimEventResponse>();
        }

        public class ClaimEventResponse
        {
			[JsonProperty("message")]
			public string Message;
        }
    }
}
