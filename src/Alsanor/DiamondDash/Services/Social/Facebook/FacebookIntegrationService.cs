/*
 * Wraps the Facebook Unity SDK behind IFacebookIntegrationService. It drives SDK initialization as
 * a coroutine, performs read-permission logins and logouts, and reports login outcomes through
 * four signals. InitializationState and LoginState are the shared state: the SDK callbacks change
 * them, and UpdateState re-derives LoginState from FB.IsLoggedIn at the start of Initialize and of
 * each callback. The user id and token string are read on demand from the current access token,
 * and the id is also persisted in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Utils;
using Alsanor.Tracking;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookIntegrationService : IFacebookIntegrationService
    {
        public Signal LoginCompleteSignal { get; private set; }
        public Signal LogoutCompleteSignal { get; private set; }
        public Signal LoginCancelledSignal { get; private set; }
        public Signal LoginFailedSignal { get; private set; }

        /// <summary>
        /// Moves from Initializing to Initialized or NotInitialized; Initialize waits for it to
        /// leave Initializing.
        /// </summary>
        public InitializationState InitializationState { get; private set; }

        /// <summary>
        /// Computed on every read, and can write PlayerPrefs as a side effect; see GetUserId.
        /// </summary>
        public string UserId { get { return GetUserId(); } }
        public LoginState LoginState { get; private set; }

        public string AccessTokenString { get { return GetUserTokenString(); } }

        /// <summary>
        /// This is three separate entries, one for each permission.
        /// </summary>
        private static readonly List<string> DefaultPermissions = new List<string>() { "public_profile", "email", "user_friends" };

        private bool _autoLogin;

        public FacebookIntegrationService()
        {
            LoginCompleteSignal = new Signal();
            LogoutCompleteSignal = new Signal();
            LoginCancelledSignal = new Signal();
            LoginFailedSignal = new Signal();
        }

        /// <summary>
        /// Yields until initialization completes; if init fails the state becomes NotInitialized
        /// and this wait ends as well.
        /// </summary>
        public IEnumerator Initialize()
        {
            WooDebug.Log("FACEBOOK SERVICE : App Id " + global::Facebook.Unity.Settings.FacebookSettings.AppId);
            // Sets LoginState from FB.IsLoggedIn before the initialization branch runs.
            UpdateState();

            // A second call while an init is pending skips setup and only joins the wait below, so
            // FB.Init is not requested twice.
            if (InitializationState != InitializationState.Initializing)
            {
                if (!FB.IsInitialized)
                {
                    InitializationState = InitializationState.Initializing;
                    FB.Init(OnInitComplete);
                }
                else
                {
                    InitializationState = InitializationState.Initialized;
                    FB.ActivateApp();
                }
                // Set in both branches, after init is either requested or found already done.
                FB.GraphApiVersion = "v2.9";
                WooDebug.Log("FACEBOK SERVICE: API version: " + FB.GraphApiVersion);
            }
            
            // Ends when OnInitComplete sets Initialized or NotInitialized. If the SDK was already
            // initialized, the state is already Initialized and the wait finishes at once.
            yield return new WaitUntil(()=> { return InitializationState != InitializationState.Initializing; });
        }

        public void Login()
        {
            if (LoginState == LoginState.LoggedIn)
            {
                WooDebug.Log("FACEBOOK SERVICE: Discard FB login, state = " + LoginState);
                return;
            }
            // LoggingIn lasts until OnLoginComplete, whose UpdateState call replaces it with
            // LoggedIn or LoggedOut. A call made while LoggingIn is not discarded and starts
            // another login.
            LoginState = LoginState.LoggingIn;

            //Make sure FB has logged out before login
            FB.LogOut();

            // We call FB.LogInWithReadPermissions instead of FB.LogIn just to not ask for "publish_actions" permission
            FB.LogInWithReadPermissions(DefaultPermissions, OnLoginComplete);
        }

        public bool HasGrantedFriendlistPermission()
        {
            // Reads the permissions recorded on the current access token, so it reflects what was
            // granted rather than what DefaultPermissions requested.
            return AccessToken.CurrentAccessToken.Permissions.Contains("user_friends");
        }


        public void Logout()
        {
            WooDebug.Log("FACEBOOK SERVICE : Logging out");
            FB.LogOut();
            // State and signal are set right after FB.LogOut returns, without waiting for any SDK
            // callback.
            LoginState = LoginState.LoggedOut;
            LogoutCompleteSignal.Dispatch();
        }

        #region Implementation

        private void OnInitComplete()
        {
            UpdateState();

            if (FB.IsInitialized)
            {
                InitializationState = InitializationState.Initialized;

                // Signal an app activation App Event at the time of initialization
                FB.ActivateApp();
            }
            else
            {
                InitializationState = InitializationState.NotInitialized;
                WooDebug.Log("FACEBOOK SERVICE: Failed to Initialize the Facebook SDK");
            }
        }

        private void OnLoginComplete(ILoginResult result)
        {
            UpdateState();

            // An error is only logged; the outcome is decided by Cancelled and FB.IsLoggedIn
            // below.
            if (result.Error != null)
            {
                WooDebug.LogWarning("FACEBOOK SERVICE: Login Error", result.Error);
            }

            if (result.Cancelled)
            {
                LoginCancelledSignal.Dispatch();
                WooDebug.Log("FACEBOOK SERVICE: User cancelled login");
            }
            else
            {
                if (FB.IsLoggedIn)
                {
                    WooDebug.Log("FACEBOOK SERVICE: Logged in with UserID: " + UserId);
                }
                else
                {
                    // A result that is neither cancelled nor logged in counts as failure and
                    // returns before LoginCompleteSignal, so exactly one of the three signals
                    // fires per login result.
                    LoginFailedSignal.Dispatch();
                    return;
                }

                LoginCompleteSignal.Dispatch();
            }
        }

        private void UpdateState()
        {
            // Never yields LoggingIn; the state is either LoggedIn or LoggedOut, depending on
            // FB.IsLoggedIn.
            LoginState = FB.IsLoggedIn ? LoginState.LoggedIn : LoginState.LoggedOut;
        }

        #endregion

        #region Data

        private static string GetUserId()
        {
            // We need storage for this in case we load the user from token.
            // Facebook returns null if the client doesn't have the token user id.
            string storedUserId = PlayerPrefs.GetString("ddu_facebook_id");

            // Example: the stored id is "1" and the token carries "2", so "2" is saved and
            // returned. With no token, or an empty token id, the stored "1" is returned unchanged.
            AccessToken currentAccessToken = AccessToken.CurrentAccessToken;
            if (currentAccessToken != null)
            {
                string userId = currentAccessToken.UserId;
                if (!string.IsNullOrEmpty(userId) && !userId.Equals(storedUserId))
                {
                    PlayerPrefs.SetString("ddu_facebook_id", userId);
                    PlayerPrefs.Save();
                    storedUserId = userId;
                }
            }
            // Falls back to an empty string so callers never receive null.
            return storedUserId ?? string.Empty;
        }

        private static string GetUserTokenString()
        {
            AccessToken currentAccessToken = AccessToken.CurrentAccessToken;
            // Returns an empty string when there is no current access token.
            return currentAccessToken != null ? currentAccessToken.TokenString : string.Empty;
        }

        #endregion
    }
}
