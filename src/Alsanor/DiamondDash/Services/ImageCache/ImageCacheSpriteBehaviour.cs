using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.Services.ImageCache
{
    /// <summary>
    /// Shows the cached image of an id on the Image of its object, and again whenever the cache
    /// gets new data for that id. Until then the Image keeps its own sprite.
    /// </summary>
    public class ImageCacheSpriteBehaviour : MonoBehaviour
    {
        private IImageCacheService _imageCacheService;
        private string _imageId;

        /// <summary>
        /// The Image this behaviour draws into; cells also set its sprite directly for avatars
        /// that are not cached pictures.
        /// </summary>
        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        public void Configure(IImageCacheService imageCacheService, string imageId)
        {
            RemoveListener();
            _imageCacheService = imageCacheService;
            _imageId = imageId;
            if (_imageCacheService != null)
            {
                _imageCacheService.CacheUpdatedForIdSignal.AddListener(OnCacheUpdated);
                UpdateSprite();
            }
        }

        private void OnCacheUpdated(string id)
        {
            if (id == _imageId)
            {
                UpdateSprite();
            }
        }

        private void UpdateSprite()
        {
            if (image != null && _imageCacheService.HasSprite(_imageId))
            {
                image.sprite = _imageCacheService.GetSprite(_imageId);
            }
        }

        private void RemoveListener()
        {
            if (_imageCacheService != null)
            {
                _imageCacheService.CacheUpdatedForIdSignal.RemoveListener(OnCacheUpdated);
            }
        }

        private void OnDestroy()
        {
            RemoveListener();
        }
    }
}
