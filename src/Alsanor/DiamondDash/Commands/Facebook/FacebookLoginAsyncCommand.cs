/*
 * Runs a Facebook login as a coroutine. It subscribes to the integration service's failed,
 * cancelled and complete signals, starts the login, records a "fblogin" tracking event, and waits
 * until a handler marks the attempt finished. Each handler writes the canceled and successful
 * flags into LoginResult, and all three listeners are removed after the wait. The editor
 * access-token helpers carry Conditional("UNITY_EDITOR"), so calls to them are dropped from builds
 * that lack that symbol.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Social.Facebook;
using UnityEngine;
using System.Diagnostics;
using Alsanor.Tracking;
using Debug = UnityEngine.Debug;

namespace Alsanor.DiamondDash.Commands.Facebook
{
    public class FacebookLoginAsyncCommand : AsyncCommand
    {
        public const string AutoFillAccessTokenforUnityEditorKey = "FacebookAccessToken";
        public FacebookLoginResult LoginResult;
        
        [Inject] private IFacebookIntegrationService _integrationService;

        private bool Finished = false;

        public class FacebookLoginResult
        {
            public bool Canceled;
            public bool Successful;
        }

        public override IEnumerator Run()
        {
            // A new result object is created for each run; callers should read LoginResult only
            // after the coroutine has ended.
            LoginResult = new FacebookLoginResult();
            // Listeners are attached before Login is called, so a signal raised during Login is
            // still caught.
            _integrationService.LoginFailedSignal.AddListener(OnLoginFailed);
            _integrationService.LoginCancelledSignal.AddListener(OnLoginCanceled);
            _integrationService.LoginCompleteSignal.AddListener(OnLoginCompleted);

            _integrationService.Login();          
            Alsanor.Tracking.Tracking.Track("fblogin", new Dictionary<string,object>());

			// The coroutine resumes only after one of the three handlers sets Finished.
			yield return new WaitUntil(() => Finished);

			_integrationService.LoginFailedSignal.RemoveListener(OnLoginFailed);
			_integrationService.LoginCompleteSignal.RemoveListener(OnLoginCompleted);
			_integrationService.LoginCancelledSignal.RemoveListener(OnLoginCanceled);
        }

        [Conditional("UNITY_EDITOR")]
        public static void ClearAccessTokenForUnityEditor()
        {
        }

        /// <summary>
        /// Completed, failed and cancelled each set a distinct flag pair: success is (false, true),
        /// failure is (false, false) and cancel is (true, false).
        /// </summary>
        private void OnLoginCompleted()
        {
            LoginResult.Canceled = false;
            LoginResult.Successful = true;
            Finished = true;
        }

        private void OnLoginFailed()
        {
            LoginResult.Canceled = false;
            LoginResult.Successful = false;
            Finished = true;
        }

        private void OnLoginCanceled()
        {
            LoginResult.Canceled = true;
            LoginResult.Successful = false;
            Finished = true;
        }

        [Conditional("UNITY_EDITOR")]
        private void AutoFillAccessTokenForUnityEditor()
        {
        }

        [Conditional("UNITY_EDITOR")]
        private void SaveAccessTokenForUnityEditor()
        {
        }
    }
}
