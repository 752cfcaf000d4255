/*
 * Loads a user's name, first name and last name from the Graph API into public fields, while Run
 * waits until the callback clears _loading.
 */
using Facebook.Unity;
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookLoadUserDataAsyncCommand : BaseAsyncCommand
    {
        /// <summary>
        /// Stays false when not logged in or when the request reports an error; none of the fields
        /// are reset between runs.
        /// </summary>
        public bool Successful;
        public string Name;
        public string FirstName;
        public string LastName;

        [Inject]
        protected IFacebookIntegrationService FacebookIntegrationService;

        private bool _loading;

        public Coroutine ExecuteAsync(string userId)
        {
            return StartCoroutine(Run(userId));
        }

        public IEnumerator Run(string userId)
        {
            // Without a login no request is made and _loading is not set, so the wait ends without
            // any data.
            if (FacebookIntegrationService.LoginState == LoginState.LoggedIn)
            {                
                _loading = true;
                FB.API("/"+userId +"?fields=name,first_name,last_name", global::Facebook.Unity.HttpMethod.GET, OnUserInformationLoaded);
            }

            yield return new WaitUntil(() =>{return !_loading;});
        }

        private void OnUserInformationLoaded(IGraphResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogWarning("FACEBOOK SERVICE: Failed to retrieve basic Facebook data: " + result.Error);
                _loading = false;
            }
            else
            {                
                var dictionary = result.ResultDictionary;
                object name;
                // Each field is filled only if its key is present. A missing key leaves the
                // earlier value, yet the run still counts as successful.
                if (dictionary.TryGetValue("name", out name))
                {
                    Name = (string)name;
                }
                object firstName;
                if (dictionary.TryGetValue("first_name", out firstName))
                {
                    FirstName = (string)firstName;
                }
                object lastName;
                if (dictionary.TryGetValue("last_name", out lastName))
                {
                    LastName = (string)lastName;
                }

                _loading = false;
                Successful = true;
            }
        }
    }
}
