/*
 * Keeps the signed-in Facebook user's profile, friends, other looked-up users, friend count and
 * currency data in a cache that is saved under the key "LastFacebookUserId" and read through the
 * properties. Initialize must finish before any other member is used, because every cache-backed
 * member reads the cache that Initialize loads. Login, data loading and gift-link handling run as
 * coroutines: each gets a command from the factory, waits on it, copies the result into the cache
 * and saves it. When the integration service's user id stops matching the id stored in the cache,
 * the whole cache is replaced with an empty one, so cached data is dropped on a change of account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Commands;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookManager : IFacebookManager
    {
        [Inject]
        private CoroutineRunner _coroutineRunner;

        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private IFacebookIntegrationService _integrationService;

        /// <summary>
        /// Dispatched once LoadMainUserData has stored a fresh main user, friend list, friend count
        /// and currency data, just before they are saved.
        /// </summary>
        public Signal UserDataLoadedSignal { get; private set; }

        public string UserId { get { return _integrationService.UserId; } }

        public bool IsLoggedIn { get { return _integrationService.LoginState == LoginState.LoggedIn; } }

        public FacebookUserData MainUser { get { return _cachedData.MainUser; } }

        public Dictionary<string, FacebookUserData> MainUserFriends { get { return _cachedData.MainUserFriends; } }

        public Dictionary<string, FacebookUserData> OtherUsers { get { return _cachedData.OtherUsers; } }

        public int TotalFriendsCount { get { return _cachedData.TotalFriendsCount; } }

        public Payment.FBPreferredCurrency CurrencyData { get { return _cachedData.CurrencyData; } }

        /// <summary>
        /// Null while a login is in progress and before the first login; set from the login command
        /// when it finishes, whether or not the login succeeded.
        /// </summary>
        public FacebookLoginAsyncCommand.FacebookLoginResult LastLoginResult { get; private set; }

        /// <summary>A gift link waiting to be claimed; null when none is.</summary>
        public FacebookGetGiftLinkCommand.FbGiftLink GiftLink { get; set; }

        public bool HasGiftLink { get { return GiftLink != null; } }

        /// <summary>
        /// AssureCacheIntegrity can replace this object as a whole, so the dictionaries returned by
        /// the properties belong only to the instance that is current when they are read.
        /// </summary>
        private CachedData _cachedData;


        /// <summary>
        /// The signal is created before the first yield, so listeners can subscribe while the
        /// service initializes. The cache is loaded only after the integration service is ready,
        /// because the integrity check at the end compares the cache with the service's current
        /// user id.
        /// </summary>
        public IEnumerator Initialize()
        {
            UserDataLoadedSignal = new Signal();

            yield return _integrationService.Initialize();
            _cachedData = CachedData.LoadOrCreate ("LastFacebookUserId");


            if (ShouldPromptLoginForEditor())
            {
				yield return _coroutineRunner.StartCoroutine(LoginEnumerator());
            }

            // Runs after any login. For example, a cache stored for user "A" while the service
            // reports "B" is replaced by an empty cache tagged "B" and saved.
            AssureCacheIntegrity();
        }

        /// <summary>
        /// Checks the main user first, then friends, then other users, and returns the first match
        /// or null. An id present in more than one place comes from the earliest of these.
        /// </summary>
        public FacebookUserData GetUserData(string userId)
        {
            if (userId == _cachedData.MainUser.UserId)
            {
                return _cachedData.MainUser;
            }

            if (_cachedData.MainUserFriends.ContainsKey(userId))
            {
                return _cachedData.MainUserFriends[userId];
            }

            if (_cachedData.OtherUsers.ContainsKey(userId))
            {
                return _cachedData.OtherUsers[userId];
            }

            return null;
        }

        public bool IsMainPlayer(FacebookUserData facebookUserData)
        {
            if (facebookUserData == null || _cachedData.MainUser == null)
            {
                return false;
            }

            // Compares by UserId, so two separate FacebookUserData objects with the same id both
            // count as the main player.
            return _cachedData.MainUser.UserId == facebookUserData.UserId;
        }

        public Coroutine Login()
        {
            return _coroutineRunner.StartCoroutine(LoginEnumerator());
        }

        public void Logout()
        {
            // After logout, the service's user id is compared with the cached id, and the cache is
            // cleared and saved when they differ.
            _integrationService.Logout();

            AssureCacheIntegrity();
        }


        public void HandleGiftLink()
        {
            _coroutineRunner.StartCoroutine(HandleGiftLinkEnumerator());
        }

        /// <summary>
        /// A null gift-link result ends the coroutine without a claim. Otherwise the claim is sent
        /// with the DiscardFromQueue timeout behaviour, and the coroutine waits for it.
        /// </summary>
        private IEnumerator HandleGiftLinkEnumerator()
        {
            var command = _commandFactory.Get<FacebookGetGiftLinkCommand>();
            yield return command.ExecuteAsync();

            if (command.Result == null)
            {
                yield break;
            }

            ClaimFacebookGiftLinkAsyncCommand giftClaimCmd = _commandFactory.Get<ClaimFacebookGiftLinkAsyncCommand>();
            yield return giftClaimCmd.ClaimFacebookGiftLink(command.Result, Backend.TimeoutBehaviourType.DiscardFromQueue);
        }

        public IEnumerator LoadMainUserData()
        {
            FacebookLoadMainUserDataCommand command = _commandFactory.Get<FacebookLoadMainUserDataCommand>();
            yield return command.Run();
            FacebookLoadMainUserDataCommand.CommandResult result = command.Result;

            // When the command returns no main user, the cache, the signal and the saved file are
            // all left untouched.
            if (result.MainUserData == null)
            {
                yield break;
            }

            _cachedData.MainUser = result.MainUserData;

            // Replaces the whole friend dictionary, so friends missing from the new list are
            // removed from the cache.
            ConvertListToDictionary(result.MainUserFriends, _cachedData.MainUserFriends);

            _cachedData.TotalFriendsCount = result.TotalFriendsCount;

            _cachedData.CurrencyData = result.CurrencyData;

            // The signal fires before Save, so listeners read the new data from memory.
            UserDataLoadedSignal.Dispatch();

            Save();
        }

        /// <summary>
        /// Because this is an iterator, the empty-id exception is thrown on the coroutine's first
        /// step, not when LoadOtherUser is called. An id already in OtherUsers is never fetched
        /// again, and nothing is saved for it.
        /// </summary>
        public IEnumerator LoadOtherUser(string fbId)
        {
            if (string.IsNullOrEmpty(fbId))
            {
                throw new Exception("Facebook ID is empty");
            }

            if (_cachedData.OtherUsers.ContainsKey(fbId))
            {
                yield break;
            }

            FacebookLoadUserDataAsyncCommand loadUserDataCommand = _commandFactory.Get<FacebookLoadUserDataAsyncCommand>();
            yield return loadUserDataCommand.Run(fbId);
            // An empty name counts as a failed load: nothing is cached and a warning is logged,
            // but the cache is still saved below.
            if (string.IsNullOrEmpty(loadUserDataCommand.Name))
            {
                Debug.LogWarning("[FacebookManager] Could not load info for user " + fbId);
            }
            else
            {
                _cachedData.OtherUsers[fbId] = new FacebookUserData(
                    fbId, loadUserDataCommand.Name, loadUserDataCommand.FirstName, loadUserDataCommand.LastName);

                // The picture request is started but not awaited, so this coroutine can finish
                // before the picture arrives.
                _commandFactory.Get<FacebookLoadProfilePictureCommand>().ExecuteAsync(fbId);
            }

            Save();
        }

        public void LoadInbox()
        {
            FacebookRefreshInboxCommand loadCommand = _commandFactory.Get<FacebookRefreshInboxCommand>();
            loadCommand.ExecuteAsync();
        }

        public Coroutine LoadProfilePictures()
        {
            return _coroutineRunner.StartCoroutine(LoadProfilePicturesEnumerator());
        }

        public static string GetImageCacheIdForUser(string userId)
        {
            // For example, "123" gives "fb_123".
            return "fb_" + userId;
        }

        public List<string> GetFacebookFriendIds()
        {
            // Returns a new list, so callers can change it without touching the cache.
            return new List<string>(_cachedData.MainUserFriends.Keys);
        }

        public static void ConvertListToDictionary(List<FacebookUserData> list, Dictionary<string, FacebookUserData> dictionary)
        {
            // Clearing first means the dictionary ends up holding only the list's users. If two
            // entries share a UserId, the later one wins.
            dictionary.Clear();
            foreach (FacebookUserData userData in list)
            {
                dictionary[userData.UserId] = userData;
            }
        }

        private IEnumerator LoginEnumerator()
        {
            LastLoginResult = null;

            FacebookLoginAsyncCommand loginCmd = _commandFactory.Get<FacebookLoginAsyncCommand>();
            yield return loginCmd.ExecuteAsync();

            LastLoginResult = loginCmd.LoginResult;

            if (IsLoggedIn)
            {
                // The current id is stored before saving, so the next AssureCacheIntegrity keeps
                // this cache.
                _cachedData.LoggedFacebookId = _integrationService.UserId;

                Save();

                _commandFactory.Get<UnlockAchievementCommand>().ExecuteAsync(Achievement.Type.ConnectFacebook);
            }
            else
            {
                // On a failed login, the saved cache under the same key is deleted, while the
                // in-memory cache stays as it is.
                CachedData.Delete("LastFacebookUserId");
            }
        }

        private IEnumerator LoadProfilePicturesEnumerator()
        {
            // Values are copied before the first yield because the dictionaries can change while
            // this coroutine waits, and changing a dictionary during a foreach over it throws.
            List<FacebookUserData> userFriendsCopy = new List<FacebookUserData>(_cachedData.MainUserFriends.Values);
            List<FacebookUserData> otherUsersCopy = new List<FacebookUserData>(_cachedData.OtherUsers.Values);

            // The main user's picture is started without waiting. Friends, then other users, are
            // loaded one at a time, each awaited before the next.
            _commandFactory.Get<FacebookLoadProfilePictureCommand>().ExecuteAsync(_cachedData.MainUser.UserId);
            foreach (FacebookUserData friendUserData in userFriendsCopy)
            {
                yield return _commandFactory.Get<FacebookLoadProfilePictureCommand>().ExecuteAsync(friendUserData.UserId);
            }
            foreach (FacebookUserData userData in otherUsersCopy)
            {
                yield return _commandFactory.Get<FacebookLoadProfilePictureCommand>().ExecuteAsync(userData.UserId);
            }
        }

        private void AssureCacheIntegrity()
        {
            string integrationUserId = _integrationService.UserId;
            // Uses plain string equality, so a null id and an empty id count as different and
            // reset the cache.
            if (integrationUserId != _cachedData.LoggedFacebookId)
            {
                Debug.LogWarning("Different FB user id: removing cache!");
                _cachedData = new CachedData() { LoggedFacebookId = integrationUserId };
                Save();
            }
        }

        private void Save()
        {
            _cachedData.Save("LastFacebookUserId");
        }

        private bool ShouldPromptLoginForEditor()
        {
            return false;
        }

        /// <summary>
        /// Only fields are serialized, so the public fields below make up the saved cache.
        /// </summary>
        [JsonObject(MemberSerialization.Fields)]
        private class CachedData : CommonSerializer<CachedData>
        {
            public string LoggedFacebookId;

            /// <summary>
            /// Starts as an empty user rather than null, so GetUserData and IsMainPlayer can read
            /// its UserId before any data is loaded.
            /// </summary>
            public FacebookUserData MainUser = new FacebookUserData();

            public readonly Dictionary<string, FacebookUserData> MainUserFriends = new Dictionary<string, FacebookUserData>();

            public readonly Dictionary<string, FacebookUserData> OtherUsers = new Dictionary<string, FacebookUserData>();

            public int TotalFriendsCount = 0;

            public Payment.FBPreferredCurrency CurrencyData;
        }
    }
}
