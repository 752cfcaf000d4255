/*
 * Fetches a user's square 128x128 Facebook profile picture and stores it as PNG data in the image
 * cache. The request is skipped when not logged in, or when the cache already has a sprite under
 * the user's cache id. Run waits until the Graph callback clears _isLoadingPicture.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.ImageCache;
using Facebook.Unity;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookLoadProfilePictureCommand : BaseAsyncCommand
    {
        [Inject]
        protected IFacebookIntegrationService FacebookIntegrationService;

        [Inject]
        protected IImageCacheService ImageCacheService;

        private bool _isLoadingPicture;
        /// <summary>
        /// Kept so the callback can rebuild the same cache id that Run used.
        /// </summary>
        private string _userId;

        public Coroutine ExecuteAsync(string userId)
        {
            return StartCoroutine(Run(userId));
        }

        public IEnumerator Run(string userId)
        {
            _userId = userId;

            string imageId = FacebookManager.GetImageCacheIdForUser(_userId);
            if (FacebookIntegrationService.LoginState == LoginState.LoggedIn && !ImageCacheService.HasSprite(imageId))
            {
                _isLoadingPicture = true;
                FB.API("/" + _userId + "/picture?type=square&height=128&width=128", HttpMethod.GET, OnLoadProfilePictureComplete);
            }

            yield return new WaitUntil(() => { return !_isLoadingPicture; });
        }

        private void OnLoadProfilePictureComplete(IGraphResult result)
        {
            // Cleared first, so the wait ends even when no texture came back and nothing is
            // cached.
            _isLoadingPicture = false;
            if (result.Texture != null)
            {
                string imageId = FacebookManager.GetImageCacheIdForUser(_userId);
                ImageCacheService.AddImageData(imageId, result.Texture.EncodeToPNG());
                // The texture is destroyed once encoded, since only the PNG bytes are kept.
                GameObject.Destroy(result.Texture);
            }
        }
    }
}
