/*
 * Manages the Facebook user's session and social data: login as a Unity coroutine, and loading the
 * main user, other users by Facebook id, the inbox and profile pictures. MainUserFriends and
 * OtherUsers are dictionaries keyed by a string id, the same kind of id GetUserData takes.
 * IsMainPlayer checks a FacebookUserData against the main user. Gift link handling pairs
 * HasGiftLink with a settable GiftLink, and the preferred currency and the last login result are
 * kept as properties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Services.Payment;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public interface IFacebookManager
    {
        string UserId { get; }
        bool IsLoggedIn { get; }
        Signal UserDataLoadedSignal { get; }
        FacebookUserData MainUser { get; }
        Dictionary<string, FacebookUserData> MainUserFriends { get; }
        Dictionary<string, FacebookUserData> OtherUsers { get; }
        int TotalFriendsCount { get; }
        FBPreferredCurrency CurrencyData { get; }
        FacebookLoginAsyncCommand.FacebookLoginResult LastLoginResult { get; }

        Coroutine Login();
        void Logout();
        IEnumerator LoadMainUserData();
        IEnumerator LoadOtherUser(string fbId);
        void LoadInbox();
        Coroutine LoadProfilePictures();
        FacebookUserData GetUserData(string userId);
        bool IsMainPlayer(FacebookUserData facebookUserData);
        List<string> GetFacebookFriendIds();
        void HandleGiftLink();
        bool HasGiftLink { get; }
        FacebookGetGiftLinkCommand.FbGiftLink GiftLink { get; set; }
        IEnumerator Initialize();
    }
}
