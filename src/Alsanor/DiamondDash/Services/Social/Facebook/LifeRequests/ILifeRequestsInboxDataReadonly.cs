/*
 * Exposes the life request inbox as a list together with a HasRequests check.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests
{
    public interface ILifeRequestsInboxDataReadonly
    {
        List<LifeRequest> LifeRequestList { get; }

        bool HasRequests();
    }
}
