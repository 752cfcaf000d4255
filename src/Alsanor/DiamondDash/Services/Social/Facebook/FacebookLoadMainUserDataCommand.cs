/*
 * Loads, from the Graph API, the logged-in user's profile and the friends who have the app
 * installed, following paged friend results. Run issues one /me request with an embedded friends
 * edge. Each response callback then either requests the next friends page or calls FinishLoading,
 * which clears _isLoading and releases Run's wait. Result is filled across callbacks: MainUserData
 * from the first response, TotalFriendsCount from any summary, and MainUserFriends appended page
 * by page. When the user is not logged in, no request is made, Result keeps its earlier value, and
 * Run does not wait on any request.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Utils;
using Alsanor.Tracking;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookLoadMainUserDataCommand : AsyncCommand
    {
        /// <summary>
        /// Replaced with a fresh instance on each logged-in Run; callers read it after the
        /// coroutine ends.
        /// </summary>
        public CommandResult Result;

        [Inject]
        protected IFacebookManager _facebookManager;

        [Inject]
        protected IFacebookIntegrationService FacebookIntegrationService;

        private bool _isLoading;
        /// <summary>
        /// Counts follow-up friend pages received. The first response resets it, and it is compared
        /// with MAX_PAGE_REQUESTS before each further request.
        /// </summary>
        private int _loadedPageCount;

        /// <summary>
        /// Trace: the first page's check sees 0 and requests follow-up 1; the callback for
        /// follow-up 10 sees 10 and stops. So at most 10 follow-up pages are read after the first.
        /// </summary>
        private const int MAX_PAGE_REQUESTS = 10;        

        public class CommandResult
        {
            public FacebookUserData MainUserData;
            public List<FacebookUserData> MainUserFriends = new List<FacebookUserData>();
            public int TotalFriendsCount;

            public FBPreferredCurrency CurrencyData;
        }

        public override IEnumerator Run()
        {
            if (FacebookIntegrationService.LoginState == LoginState.LoggedIn)
            {
                _isLoading = true;
                Result = new CommandResult();

                FB.API("/me?fields=id,name,first_name,last_name,currency,friends.fields(name,first_name,last_name,id,installed)",
                    HttpMethod.GET, OnLoadDataComplete);                
            }

            // Released only by FinishLoading, which runs once a callback starts no further page
            // request.
            yield return new WaitUntil(() => { return !(_isLoading); });

            // The tracking id is set only if the first response produced MainUserData.
            if (Result != null && Result.MainUserData != null)
            {
                Alsanor.Tracking.Tracking.facebookUserId = Result.MainUserData.UserId;
            }
        }

        private void OnLoadDataComplete(IGraphResult result)
        {
            // Records whether a follow-up page request was started; while one is pending, Run's
            // wait must stay open.
            bool hasLoadedNext = false;
            _loadedPageCount = 0;

            // An error is only logged; any ResultDictionary is still parsed.
            if (!string.IsNullOrEmpty(result.Error))
            {
                WooDebug.Log("FACEBOOK SERVICE: Failed to retrieve basic Facebook data: " + result.Error);
            }
            if (result.ResultDictionary != null)
            {
                object value;

                // All three lookups share value, so afterwards it holds the "name" entry, and that
                // is what gets passed as the display name.
                bool hasFirstName = result.ResultDictionary.TryGetValue("first_name", out value);
                bool hasLastName = result.ResultDictionary.TryGetValue("last_name", out value);
                bool hasName = result.ResultDictionary.TryGetValue("name", out value);

                if (hasFirstName && hasLastName && hasName)
                {
                    // The id comes from the integration service's token-based UserId, not from the
                    // response; user data is created only when all three name fields are present.
                    Result.MainUserData = new FacebookUserData(FacebookIntegrationService.UserId, value.ToString(), 
                        result.ResultDictionary["first_name"].ToString(), result.ResultDictionary["last_name"].ToString());
                }

                object friendResult;
                if (result.ResultDictionary.TryGetValue("friends", out friendResult))
                {
                    // The embedded friends edge has the same summary, data and paging shape as a
                    // /me/friends page, so one parser serves both.
                    hasLoadedNext = ParseFriendsFromResponseResult((IDictionary<string, object>)friendResult);
                }                         
            }
            else
            {
                WooDebug.Log("FACEBOOK SERVICE: Failed to retrieve basic Facebook data: No result dictionary.");
            }

            if (!hasLoadedNext)
            {
                FinishLoading();
            }
        }

        private void OnLoadNextFriendPageComplete(IGraphResult result)
        {
            bool hasLoadedNext = false;

            // Incremented before parsing, so the paging check in ParseFriendsFromResponseResult
            // sees the number of follow-up pages received so far.
            _loadedPageCount++;

            if (result.Error != null)
            {
                WooDebug.Log("FACEBOOK SERVICE: Failed to retrieve next page of friend data: " + result.Error);
            }

            if (result.ResultDictionary != null)
            {
                hasLoadedNext = ParseFriendsFromResponseResult(result.ResultDictionary);
            }
            else
            {
                WooDebug.Log("FACEBOOK SERVICE: Failed to retrieve next page of friend data: No result dictionary.");
            }

            if (!hasLoadedNext)
            {
                FinishLoading();
            } 
        }

        private bool ParseFriendsFromResponseResult(IDictionary<string,object> friendsResult)
        {
            bool hasLoadedNext = false;

            object summaryResult;
            if (friendsResult.TryGetValue("summary", out summaryResult))
            {
                IDictionary<string, object> summaryResultDictionary = (IDictionary<string, object>)summaryResult;
                object count;
                if (summaryResultDictionary.TryGetValue("total_count", out count))
                {
                    // Kept as the friends summary reports it, even though only app users are
                    // stored; each page that has a summary overwrites it.
                    Result.TotalFriendsCount = System.Convert.ToInt32(count);
                }
            }

            object dataResult;
            if (friendsResult.TryGetValue("data", out dataResult))
            {
                IList<object> dataDictionaries = (IList<object>)dataResult;
                for (int i = 0; i < dataDictionaries.Count; i++)
                {
                    IDictionary<string, object> friendsDictionary = (IDictionary<string, object>)dataDictionaries[i];

                    object id;
                    object name;
                    object lastname;
                    object firstname;
                    object installed;
                    // An entry missing any of the five fields is skipped, and so is one with
                    // installed false, so MainUserFriends holds only friends who have the app.
                    if (friendsDictionary.TryGetValue("id", out id) 
                        && friendsDictionary.TryGetValue("name", out name) 
                        && friendsDictionary.TryGetValue("last_name", out lastname) 
                        && friendsDictionary.TryGetValue("first_name", out firstname) 
                        && friendsDictionary.TryGetValue("installed", out installed))
                    {
                        string userId = (string)id;
                        string userName = (string)name;
                        string userLastname = (string)lastname;
                        string userFirstname = (string)firstname;
                        bool userAppinstalled = (bool)installed;
                        if (userAppinstalled)
                            Result.MainUserFriends.Add(new FacebookUserData(userId, userName, userFirstname, userLastname));
                    }                    
                }
            }

            object paging;
            if (friendsResult.TryGetValue("paging", out paging))
            {
                IDictionary<string, object> pagingDictionary = (IDictionary<string, object>)paging;

                object next;
                object cursors;
                if (pagingDictionary.TryGetValue("next", out next) && pagingDictionary.TryGetValue("cursors", out cursors))
                {                                        
                    IDictionary<string, object> cursorsDictionary = (IDictionary<string, object>)cursors;

                    object after;
                    // A next link, an after cursor and remaining page budget are all needed;
                    // without any of them, the calling callback finishes loading.
                    if (cursorsDictionary.TryGetValue("after", out after) && _loadedPageCount < MAX_PAGE_REQUESTS)
                    {   
                        hasLoadedNext = true;
                        // Starting this request returns true, so the current callback does not
                        // call FinishLoading and the next callback takes over.
                        FB.API("/me/friends?fields=name,first_name,last_name,id,installed&after=" + (string)after, HttpMethod.GET, OnLoadNextFriendPageComplete);
                    }
                }
            }

            return hasLoadedNext;
        }

        private void FinishLoading()
        {
            // This is the only place that releases the wait in Run.
            _isLoading = false;
        }
    }
}
