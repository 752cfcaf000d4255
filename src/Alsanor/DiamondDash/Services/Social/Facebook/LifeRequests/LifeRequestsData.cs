/*
 * Describes app requests for lives and coins, and the inbox that collects received requests.
 * FacebookAppRequestData converts to and from a colon-separated backend string of exactly five
 * parts: action, item, amount, timestamp and payload. LifeRequest pairs such data with its app
 * request id and sender id. LifeRequestsInboxData keeps the requests in insertion order and offers
 * add, remove and duplicate checks.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests
{
    [Serializable]
    public class FacebookAppRequestData
    {
        /// <summary>
        /// Each member carries an EnumMember string alongside its C# name, and JSON handling of the
        /// enum goes through JsonEnumStringConverter.
        /// </summary>
        [JsonConverter (typeof(JsonEnumStringConverter))]
        public enum ActionType
        {
            [EnumMember(Value = "send_life")]
            Send,
            [EnumMember(Value = "ask_life")]
            AskFor,
            [EnumMember(Value = "send_life_response")]
            SendResponse,
            [EnumMember(Value = "ask_life_response")]
            AskResponse}

        ;

        [JsonConverter (typeof(JsonEnumStringConverter))]
        public enum Gift
        {
            [EnumMember(Value = "lives")]
            Life,
            [EnumMember(Value = "coins")]
            Coins}

        ;
        public ActionType Action;
        public Gift Item;
        public int Amount;
        public int Timestamp;
        public string Payload;

        public FacebookAppRequestData(ActionType action, Gift item, int amount, int timestamp, string payload)
        {
            Action = action;
            Item = item;
            Amount = amount;
            Timestamp = timestamp;
            Payload = payload;
        }

        /// <summary>
        /// For example, "send_life:lives:1:42:abc" gives amount 1, timestamp 42 and payload "abc".
        /// An empty amount part becomes 0, but an empty timestamp part makes Convert.ToInt32 throw
        /// FormatException. A payload containing ':' produces more than five parts and is rejected.
        /// </summary>
        public static FacebookAppRequestData FromBackendString(string data)
        {
            string[] dataArray = data.Split(':');

            if (dataArray.Length != 5)
            {
                // The raw string is logged before the exception is thrown.
                WooDebug.Log(data);
                throw new ArgumentException("The given app request data does not match the specific template.");
            }

            return new FacebookAppRequestData(
                EnumUtils.ToEnum<ActionType>(dataArray[0]),
                EnumUtils.ToEnum<Gift>(dataArray[1]),
                String.IsNullOrEmpty(dataArray[2]) ? 0 : Convert.ToInt32(dataArray[2]),
                Convert.ToInt32(dataArray[3]),
                dataArray[4]
            );
        }

        /// <summary>
        /// An amount of -1 is written as an empty part, which FromBackendString reads back as 0. A
        /// payload containing ':' is written as is and cannot be read back.
        /// </summary>
        public static string ToBackendString(FacebookAppRequestData fbData)
        {
            return string.Join(":", 
                new string[] { EnumUtils.ToEnumString(fbData.Action),
                    EnumUtils.ToEnumString(fbData.Item),
                    fbData.Amount == -1 ? string.Empty : fbData.Amount.ToString(),
                    fbData.Timestamp.ToString(),
                    fbData.Payload});
        }
    }

    public class LifeRequest
    {
        public readonly FacebookAppRequestData data;
        public readonly string appRequestId;
        public readonly string senderFacebookUserId;

        public LifeRequest(FacebookAppRequestData data, string appRequestId, string senderFacebookUserId)
        {
            this.data = data;
            this.appRequestId = appRequestId;
            this.senderFacebookUserId = senderFacebookUserId;
        }
    }

    public class LifeRequestsInboxData : ILifeRequestsInboxDataReadonly
    {
        private readonly List<LifeRequest> _lifeRequestList = new List<LifeRequest>();

        /// <summary>
        /// Returns the inner list itself, so changes made through it change the inbox.
        /// </summary>
        public List<LifeRequest> LifeRequestList { get { return _lifeRequestList; } }

        public LifeRequestsInboxData()
        {}

        public bool HasRequests()
        {
            return _lifeRequestList.Count > 0;
        }

        public void AddLifeRequest(LifeRequest request)
        {
            _lifeRequestList.Add(request);
        }

        /// <summary>
        /// LifeRequest declares no Equals, so only the same instance matches, and only its first
        /// occurrence is removed.
        /// </summary>
        public void RemoveLifeRequest(LifeRequest request)
        {
            _lifeRequestList.Remove(request);
        }

        /// <summary>
        /// Two requests count as the same when their action and sender match. Item, amount,
        /// timestamp, payload and app request id are ignored, so two asks from one friend with
        /// different app request ids match.
        /// </summary>
        public bool ContainsSameRequest(LifeRequest request)
        {
            return _lifeRequestList.Exists((LifeRequest r) => r.data.Action == request.data.Action && r.senderFacebookUserId == request.senderFacebookUserId);
        }
    }
}
