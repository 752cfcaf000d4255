/*
 * Requests the next page of a paged Graph API result. When the result's paging section has both a
 * next link and an after cursor, it sends the request again with that cursor appended and returns
 * true. The callback receives the next page asynchronously.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;


namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public static class FacebookAPIHelper
    {
        public static bool RetrieveNextPageOfAPIResult(IDictionary<string, object> result, string request, FacebookDelegate<IGraphResult> callback)
        {
            bool didHaveNextPage = false;

            object paging;
            if (result.TryGetValue("paging", out paging))
            {
                var pagingDic = (IDictionary<string, object>)paging;

                object next, cursors;
                if (pagingDic.TryGetValue("next", out next) && pagingDic.TryGetValue("cursors", out cursors))
                {

                    var cursorsDic = (IDictionary<string, object>)cursors;

                    object after;
                    if (cursorsDic.TryGetValue("after", out after))
                    {
                        didHaveNextPage = true;
                        // Existing query parameters are kept: "me/friends?fields=id" becomes
                        // "me/friends?fields=id&after=X", while a bare "me/friends" gets
                        // "?after=X".
                        var separator = request.Contains("?") ? "&" : "?";
                        FB.API(request + separator + "after=" + (string)after, HttpMethod.GET, callback);
                    }
                }
            }

            return didHaveNextPage;
        }
    }
}
