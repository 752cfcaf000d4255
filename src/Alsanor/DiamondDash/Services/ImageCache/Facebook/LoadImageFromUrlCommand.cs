using System.Collections;
using UnityEngine.Networking;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.ImageCache.Facebook
{
    /// <summary>
    /// Downloads an image and adds its bytes to the image cache under the given id; a failed
    /// download is logged and leaves the cache without that id.
    /// </summary>
    public class LoadImageFromUrlCommand : BaseCommand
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
                    WooDebug.LogWarning("[IMAGE] load failed: " + url, request.error);
                    yield break;
                }

                _imageCacheService.AddImageData(id, request.downloadHandler.data);
            }
        }
    }
}
