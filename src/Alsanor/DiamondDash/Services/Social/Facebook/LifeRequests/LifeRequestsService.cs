#if !FEATURE_DISABLE_SOCIAL
#define FEATURE_ENABLE_SOCIAL
#endif
#if FEATURE_ENABLE_SOCIAL

using Facebook.Unity;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.Tracking;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests
{
    public class LifeRequestsService : ILifeRequestsService
    {
        private const int MaxRequestsPerBatch = 50;
        
        private readonly Queue<LifeRequest> _pendingRequestsToConsume = new Queue<LifeRequest>();
        private LifeRequestsInboxData _inboxData;

        private const string Query = "/me/apprequests"; 

        public LifeRequestsService()
        {
            RefreshInboxCompleteSignal = new Signal();
            ConsumeLifeRequestStartedSignal = new Signal<LifeRequest>();
            ConsumeLifeRequestResultSignal = new Signal<ConsumeRequestResult>();
            SendLifeRequestsResultSignal = new Signal<SendRequestResult>();
        }
        
        public ILifeRequestsInboxDataReadonly InboxData { get { return _inboxData; } }
        public Signal RefreshInboxCompleteSignal { get; private set; }
        public Signal<LifeRequest> ConsumeLifeRequestStartedSignal { get; private set; }
        public Signal<ConsumeRequestResult> ConsumeLifeRequestResultSignal { get; private set; }
        public Signal<SendRequestResult> SendLifeRequestsResultSignal { get; private set; }
        

        public void RefreshInbox()
        {
            FB.API(Query, HttpMethod.GET, result => { HandleGetRequestsCallback(result); });
        }

        public void ConsumeLifeRequest(List<LifeRequest> lifeRequests)
        {
            foreach (var request in lifeRequests)
            {
                ConsumeRequest(request);
            }
        }

        public void ConsumeAllRequestsOfTypeForUsers(FacebookAppRequestData.ActionType actionType,
            IEnumerable<string> userIds)
        {
            if (_inboxData == null)
            {
                return;
            }

            var userIdSet = new HashSet<string>(userIds);
            foreach (var lifeRequestData in _inboxData.LifeRequestList)
            {
                if (lifeRequestData.data.Action == actionType &&
                    userIdSet.Contains(lifeRequestData.senderFacebookUserId))
                {
                    _pendingRequestsToConsume.Enqueue(lifeRequestData);
                }
            }

            ConsumeNextPendingRequest();
        }

        public void SendLifeRequests(LifeRequestType lifeRequestType, FacebookAppRequestData fbAppRequest,
            IEnumerable<string> userIds)
        {
            var title = L.Format(lifeRequestType == LifeRequestType.AskForLife ? "header_ask_lives" : "header_send_lives");
            var message = L.Format(lifeRequestType == LifeRequestType.AskForLife ? "ask_for_life_message" : "sent_life_message");

            // spread the recipients into batches of at most 50 (50 is the maximum)
            List<List<string>> recipientBatches = new List<List<string>>();
            List<string> currentBatch = null;
            foreach (var receiverId in userIds)
            {
                if (currentBatch == null || currentBatch.Count >= MaxRequestsPerBatch)
                {
                    currentBatch = new List<string>(MaxRequestsPerBatch);
                    recipientBatches.Add(currentBatch);
                }
                currentBatch.Add(receiverId);
            }

            SendBatchedLifeRequests(title, message, FacebookAppRequestData.ToBackendString(fbAppRequest),
                lifeRequestType, recipientBatches);
        }

        /// <summary>
        /// Handle Receiving response from FB API call.
        /// Parse returned data and add received <see cref="LifeRequest"/> objects to the inbox data.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="inboxData"></param>
        private void HandleGetRequestsCallback(IGraphResult result, LifeRequestsInboxData inboxData = null)
        {
            if (inboxData == null)
            {
                inboxData = new LifeRequestsInboxData();
            }
            
            if (String.IsNullOrEmpty(result.Error))
            {
                if (result.ResultDictionary != null)
                {
                    object rawData;
                    if (result.ResultDictionary.TryGetValue("data", out rawData))
                    {
                        var data = (IList<object>) rawData;
                        foreach (var rawRequest in data)
                        {
                            var parsedAppRequest = ParseAppRequest(rawRequest);
                            if (parsedAppRequest != null)
                            {
                                if (inboxData.ContainsSameRequest(parsedAppRequest))
                                {
                                    FB.API("/" + parsedAppRequest.appRequestId, HttpMethod.DELETE,
                                        HandleDeleteDuplicateRequestCallback);
                                }
                                else
                                {
                                    inboxData.AddLifeRequest(parsedAppRequest);
                                }
                            }
                        }
                    }

                    // if there are more items to fetch from API, fetch the next page; otherwise finish
                    if (!FacebookAPIHelper.RetrieveNextPageOfAPIResult(result.ResultDictionary, Query,
                        innerResult => { HandleGetRequestsCallback(innerResult, inboxData); }))
                    {
                        FinishRefreshInbox(inboxData);
                    }
                }
            }
            else
            {
                FinishRefreshInbox(inboxData);
            }
        }

        [CanBeNull]
        private static LifeRequest ParseAppRequest(object requestObject)
        {
            LifeRequest lifeRequest = null;
            
            try
            {
                var requestDict = (IDictionary<string, object>) requestObject;
                object id, senderObject, rawData;

                if (requestDict.TryGetValue("from", out senderObject) && requestDict.TryGetValue("id", out id) &&
                    requestDict.TryGetValue("data", out rawData))
                {
                    var data = (string) rawData;
                    var requestId = (string) id;
                    string senderId = null;
                    
                    var senderDict = (IDictionary<string, object>)senderObject;
                    object rawSenderId;
                    if (senderDict.TryGetValue("id", out rawSenderId))
                    {
                        senderId = (string)rawSenderId;
                    }
                    
                    var fbApprequestData =  FacebookAppRequestData.FromBackendString(data);
                    if (fbApprequestData != null)
                    {
                        lifeRequest = new LifeRequest(fbApprequestData, requestId, senderId);
                    }
                }
            }
            catch (Exception)
            {
            }

            return lifeRequest;
        }

        public void FinishRefreshInbox(LifeRequestsInboxData inboxData)
        {
            _inboxData = inboxData;
            RefreshInboxCompleteSignal.Dispatch();
        }

        /// <summary>
        /// Handle when the duplicate request we currently found is deleted.
        /// Dont care if we failed, so no need to handle.
        /// </summary>
        /// <param name="result"></param>
        private static void HandleDeleteDuplicateRequestCallback(IGraphResult result)
        {
            if (!String.IsNullOrEmpty(result.Error))
            {
                Debug.Log("LifeRequestsService: Failed to delete duplicate request" + $"Error: {result.Error}");
            }
        }

        public struct SendRequestResult
        {
            public readonly bool IsSuccess;
            public readonly LifeRequestType LifeRequestType;
            public readonly List<String> Recipients;
            public readonly String RequestId;

            public SendRequestResult(bool isSuccess, LifeRequestType lifeRequestType, List<string> recipients,
                string requestId)
            {
                IsSuccess = isSuccess;
                LifeRequestType = lifeRequestType;
                Recipients = recipients;
                RequestId = requestId;
            }
        }

        public struct ConsumeRequestResult
        {
            public bool isSuccess;
            public LifeRequest lifeRequest;
        }
        
        /// <summary>
        /// Call FB Api to consume (delete) given lifeReques object from FB.
        /// Forward callback to <see cref="HandleDeleteRequestCallback"/>.
        /// </summary>
        /// <param name="lifeRequest"></param>
        private void ConsumeRequest(LifeRequest lifeRequest)
        {
            ConsumeLifeRequestStartedSignal.Dispatch(lifeRequest);
            FB.API("/" + lifeRequest.appRequestId, HttpMethod.DELETE,
                result => { HandleDeleteRequestCallback(result, lifeRequest); });
            Alsanor.Tracking.Tracking.Track("rqr", new Dictionary<string, object>
            {
                { "sender_id", lifeRequest.senderFacebookUserId },
            });
        }

        private void ConsumeNextPendingRequest()
        {
            if (_pendingRequestsToConsume.Count > 0)
            {
                ConsumeRequest(_pendingRequestsToConsume.Dequeue());
            }
        }

        private void HandleDeleteRequestCallback(IGraphResult result, LifeRequest lifeRequest)
        {
            var consumeResult = new ConsumeRequestResult {lifeRequest = lifeRequest};
            if (String.IsNullOrEmpty(result.Error))
            {
                consumeResult.isSuccess = true;
                _inboxData.RemoveLifeRequest(lifeRequest);
            }
            else
            {
                Debug.LogWarning("LifeRequestsService: Failed to delete request" +
                                 $"Type: {lifeRequest.data.Action}, RequestId: {lifeRequest.appRequestId}, Error: {result.Error}");
                consumeResult.isSuccess = false;
            }

            ConsumeLifeRequestResultSignal.Dispatch(consumeResult);
            ConsumeNextPendingRequest();
        }
        
        
        
        void SendBatchedLifeRequests(string title, string message, string data, LifeRequestType lifeRequestType, List<List<string>> remainingBatches, List<string> successfulReceivers = null)
        {
            if (remainingBatches.Count <= 0)
            {
                return;
            }
                
            var batch = remainingBatches[0];
            remainingBatches.Remove(batch);

            FB.AppRequest(
                message: message,
                to: batch,
                data: data,
                title: title,
                callback: result => HandleSendLifeRequestsCallback(result, title, message, data, lifeRequestType, remainingBatches, successfulReceivers));
            
        }

        /// <summary>
        /// Handle the result from the FB Api with which we sent requests on our inbox.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="data"></param>
        /// <param name="lifeRequestType"></param>
        private void HandleSendLifeRequestsCallback(IAppRequestResult result, string title, string message,
            string data, LifeRequestType lifeRequestType, List<List<string>> remainingBatches, List<string> successfulReceivers)
        {
            var success = false;
            var hasError = !string.IsNullOrEmpty(result.Error);
            var didCancel = result.Cancelled;
            var didComplete = result.To != null;
            if (!hasError && !didCancel && didComplete)
            {
                success = true;
            }

            if (success)
            {
                if (successfulReceivers == null)
                {
                    successfulReceivers = new List<string>(result.To);
                }
                else
                {
                    successfulReceivers.AddRange(result.To);
                }
            }

            if (remainingBatches.Count > 0 && success)
            {
                SendBatchedLifeRequests(title, message, data, lifeRequestType, remainingBatches, successfulReceivers);
            }
            else
            {
                var isSuccess = successfulReceivers != null && successfulReceivers.Count > 0;
                var sendRequestResult = new SendRequestResult(isSuccess, lifeRequestType, successfulReceivers, result.RequestID);
                SendLifeRequestsResultSignal.Dispatch(sendRequestResult);
                if (sendRequestResult.IsSuccess)
                {
                    TrackingCalls.TrackingCalls.TrackRequestSend(lifeRequestType, sendRequestResult.Recipients);
                }
            }
        }

        /// <summary>
        /// Simulate <see cref="HandleSendLifeRequestsCallback"/>.
        /// Uses when Unity Editor running, as FB calls on Unity Editor do not work.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="data"></param>
        /// <param name="lifeRequestType"></param>
        private void HandleSendLifeRequestsCallbackInEditor(IAppRequestResult result, string title, string message,
            string data, LifeRequestType lifeRequestType, List<List<string>> remainingBatches, List<string> successfulReceivers)
        {
            var isSuccess = !result.Cancelled && string.IsNullOrEmpty(result.Error);

            SendLifeRequestsResultSignal.Dispatch(new SendRequestResult(isSuccess, lifeRequestType,
                successfulReceivers, result.RequestID));
        }
    }
}
#endif
