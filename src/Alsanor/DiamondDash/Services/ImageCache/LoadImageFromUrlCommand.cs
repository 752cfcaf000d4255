using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.ImageCache
{
    /// <summary>
    /// Downloads an image and adds its bytes to the image cache under the given id. A failed
    /// download leaves the cache as it was.
    /// </summary>
    public class LoadImageFromUrlCommand : BaseAsyncCommand
    {
        [Inject]
        private IImageCacheService _imageCacheService;

        public IEnumerator Run(string id, string url)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError || request.downloadHandler == null)
                {
                    Debug.LogWarning("Image download failed: " + url + " " + request.error);
                    yield break;
                }

                _imageCacheService.AddImageData(id, request.downloadHandler.data);
            }
        }
    }
}
