/*
 * Refreshes the life request inbox, consumes requests either one list at a time or all of one
 * action type for given users, and sends requests. Every operation returns void, so its result
 * arrives only through the matching signal. FinishRefreshInbox completes a refresh with an inbox
 * the caller supplies.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests
{
    public interface ILifeRequestsService
    {
        void RefreshInbox();
        Signal RefreshInboxCompleteSignal { get; }
        ILifeRequestsInboxDataReadonly InboxData { get; }
        void ConsumeLifeRequest(List<LifeRequest> lifeRequests);
        void ConsumeAllRequestsOfTypeForUsers(FacebookAppRequestData.ActionType actionType, IEnumerable<string> userIds);
        Signal<LifeRequest> ConsumeLifeRequestStartedSignal { get; }
        Signal<LifeRequestsService.ConsumeRequestResult> ConsumeLifeRequestResultSignal { get; }
        void SendLifeRequests(LifeRequestType lifeRequestType, FacebookAppRequestData fbAppRequest, IEnumerable<string> userIds);

        Signal<LifeRequestsService.SendRequestResult> SendLifeRequestsResultSignal { get; }

        //For Mocking
        void FinishRefreshInbox(LifeRequestsInboxData inboxData);
    }

    /// <summary>
    /// None is 0; the other three values are the send, ask and respond kinds that SendLifeRequests
    /// takes.
    /// </summary>
    public enum LifeRequestType
    {
        None,
        SendLife,
        AskForLife,
        SendResponseLife
    }
}
