/*
 * Stores images by id from raw bytes and returns them as Sprites. HasSprite is the check before
 * GetSprite, and CacheUpdatedForIdSignal carries the id that changed.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.ImageCache
{
    public interface IImageCacheService
    {
        void Initialize();
        bool HasSprite(string id);
        Sprite GetSprite(string id);
        void AddImageData(string id, byte[] data);

        Signal<string> CacheUpdatedForIdSignal { get; }
    }
}
