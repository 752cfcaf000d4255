/*
 * Wraps Facebook setup and login. Initialize is an IEnumerator to be stepped as a coroutine,
 * InitializationState and LoginState expose progress, and separate signals report login completed,
 * cancelled or failed, and logout.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public interface IFacebookIntegrationService
    {
        InitializationState InitializationState { get; }
        LoginState LoginState { get; }
        Signal LoginCompleteSignal { get; }
        Signal LogoutCompleteSignal { get; }
        Signal LoginCancelledSignal { get; }
        Signal LoginFailedSignal { get; }
        string UserId { get; }
        string AccessTokenString { get; }

        IEnumerator Initialize();
        void Login();
        void Logout();
        bool HasGrantedFriendlistPermission();
    }

    public enum InitializationState
    {
        NotInitialized,
        Initializing,
        Initialized
    }

    public enum LoginState
    {
        /// <summary>
        /// None is 0, so a LoginState that was never assigned reads as None rather than LoggedOut.
        /// </summary>
        None,
        LoggedIn,
        LoggingIn,
        LoggedOut
    }
}
